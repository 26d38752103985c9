/*
 * Callback type reporting whether downloads updated anything, and which names.
 */
using UnityEngine;
using System.Collections.Generic;

public delegate void DownloadCompleteCallback(bool updated, List<string> updatedNames);
