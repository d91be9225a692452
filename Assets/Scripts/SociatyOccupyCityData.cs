using System.Collections.Generic;
using YoukiaUnity;
using YoukiaCore;
using UnityEngine;

/// <summary>
/// Pairs a Sociaty name with the IDs of the cities it occupies; the list starts empty.
/// </summary>
public class SociatyOccupyCityData
{
    public string SocityName;
    public List<long> SociatyOccupyCItys = new List<long>();

    public SociatyOccupyCityData(string _SociatyName)
    {
        SocityName = _SociatyName;
    }
}
