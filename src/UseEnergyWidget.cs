/*
 * Holds only a label reference for an energy amount and has no behavior of its own.
 */
using UnityEngine;

public class UseEnergyWidget : MonoBehaviour
{
    public UILabel labelAmt;
}
