/*
 * Plain record of one grade's two part names, filled by ItemModelInfoDB from JSON.
 */
using UnityEngine;
using System;
using LitJson;
using Core;

[System.Serializable]
public class ItemModelInfo
{
    public int Grade { get; set; }
    public string PartA { get; set; }
    public string PartB { get; set; }
}
