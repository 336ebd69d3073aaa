/*
 * Builds the version string shown to players and compares versions. Instance reads a version
 * resource, or Application.version if there is none. Because IsCloudBuild returns true, it appends
 * a space and the first four characters of the build manifest's commit id. IsBefore ignores that
 * suffix and compares the dotted numeric part.
 */
using UnityEngine;
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class QualeniaVersionNumber
{
    string mVerStr;

    public QualeniaVersionNumber(string s)
    {
        mVerStr = (IsCloudBuild) ? $"{s} {ScmCommitId}" : s;
    }

    public static bool IsCloudBuild {
        get {
            return true;
        }
    }

    /// <summary>
    /// A missing scmCommitId key or an id shorter than four characters throws inside the try, so
    /// the suffix becomes an empty string.
    /// </summary>
    public static string ScmCommitId {
        get {
            var cloudBuildManifest = (TextAsset) Resources.Load("UnityCloudBuildManifest.json");
            if (cloudBuildManifest == null) {
                Debug.LogWarning("UnityCloudBuildManifest.json not found");
                return string.Empty;
            }
            try {
                var buildManifest = JObject.Parse(cloudBuildManifest.text);
                return buildManifest.Value<string>("scmCommitId").Substring(0,4);
            } catch (Exception e) {
                Debug.LogException(e);
                return string.Empty;
            }
        }
    }
    
    public static QualeniaVersionNumber Instance {
        get {
            if (IsCloudBuild) {
                var text = Resources.Load("cloudbuildversion") as TextAsset;
                return new QualeniaVersionNumber(text != null ? text.text : Application.version);
            }
            return new QualeniaVersionNumber("##ver##");
        }
    }

    public override string ToString()
    {
        return mVerStr;
    }

    /// <summary>
    /// Segments are compared as numbers, with missing ones counted as zero: 1.2 against 1.2.1
    /// compares 1=1, 2=2, then 0&lt;1 and returns true, while equal versions return false. A string
    /// starting with '#' counts as earlier than anything, and any other non-numeric segment makes
    /// int.Parse throw.
    /// </summary>
    public bool IsBefore(QualeniaVersionNumber b)
    {
        if (mVerStr.StartsWith("#"))
        {
            return true;
        }
        var a = this;
        var asegs = a.mVerStr.Split(' ')[0].Split('.');
        var bsegs = b.mVerStr.Split(' ')[0].Split('.');

        var max = Math.Max(asegs.Length, bsegs.Length);

        for (int i = 0; i < max; i++)
        {
            int ai = (i < asegs.Length) ? int.Parse(asegs[i]) : 0;
            int bi = (i < bsegs.Length) ? int.Parse(bsegs[i]) : 0;

            if (ai < bi)
            {
                return true;
            }
            else if (ai > bi)
            {
                return false;
            }
        }

        return false;
    }
}
