/*
 * A filter callback over helpers, and a sort callback taking a property name.
 */
using UnityEngine;
public delegate bool DelegateHelperFilter( HelperInfo helperInfo );

public delegate void DelegateSort( string property );
