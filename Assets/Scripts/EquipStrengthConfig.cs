/*
 * Item row for strengthening: a name, int arrays for money, treasure coin and iron, and an
 * attribute grid.
 */
using System;
using LitJson;
using YoukiaCore;


public class EquipStrengthConfig : ItemConfig {
     public readonly string name;
     public readonly int[] Money;
     public readonly int[] TreasureCoin;
     public readonly int[] Iron;
     public readonly string[][] Attribute;

} // EquipStrengthConfig
