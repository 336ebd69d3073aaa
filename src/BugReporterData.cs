using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// For getting extra data
/// </summary>
public class BugReporterData : MonoBehaviour
{
    /// <summary>
    /// Implement this to add data to the bug bucket
    /// </summary>
    /// <returns>Data to add</returns>
    public virtual Dictionary<string, object> AddData (Dictionary<string, object> data)
    {
        AddProviderName(data, "BugReporterData");

        return data;
    }

    protected Dictionary<string, object> AddProviderName (Dictionary<string,object> data, string name)
    {
        if (!data.ContainsKey("dataprovider"))
        {
            data["dataprovider"] = name;
        }
        else
        {
            data["dataprovider"] += ", " + name;
        }

        return data;
    }
}
