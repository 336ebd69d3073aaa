/*
 * Typed wrappers around a single preference key, stored in Unity's PlayerPrefs or, when secure is
 * set, in ObscuredPrefs. PrefBase normalises the key and handles existence checks and deletion.
 * PrefBool, PrefFloat and PrefString fall back to a default when the key is absent and write
 * through the chosen store.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class PrefBase
{
    protected string key;
    protected readonly bool secure;

    public PrefBase(string key, bool secure = false)
    {
        // A null key is turned into an empty string before ToLowerInvariant runs. Every key is
        // lower-cased, so "Sound" and "sound" share one entry.
        if (String.IsNullOrEmpty(key))
        {
            key = String.Empty;
        }

        this.key = key.ToLowerInvariant();
        this.secure = secure;
    }

    public virtual String Key { get { return key; } }

    public virtual bool Exists()
    {
        return secure ? ObscuredPrefs.HasKey(Key) : PlayerPrefs.HasKey(Key);
    }

    public void Delete()
    {
        if (secure)
        {
            ObscuredPrefs.DeleteKey(Key);
        }
        else
        {
            PlayerPrefs.DeleteKey(Key);
        }
    }
} 


public class PrefBool : PrefBase
{
    private bool defaultValue;

    public PrefBool(string k, bool secure = false, bool defaultValue = false)
        : base(k, secure)
    {
        this.defaultValue = defaultValue;
    }

    /// <summary>
    /// The value is stored as an int: only 1 reads as true, any other stored value reads as false,
    /// and a missing key returns the default.
    /// </summary>
    public bool Value
    {
        get
        {
            if (secure)
            {
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetInt(Key) == 1 : defaultValue;
            }

            return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetInt(Key) == 1 : defaultValue;
        }
        set
        {
            if (secure)
            {
                ObscuredPrefs.SetInt(Key,  value ? 1 : 0);
            }
            else
            {
                PlayerPrefs.SetInt(Key, value ? 1 : 0);
            }
        }
    }
}

public class PrefFloat : PrefBase
{
    private float defValue;

    public PrefFloat(string key, bool secure = false, float defaultValue = 0) : base(key, secure)
    {
        defValue = defaultValue;
    }

    /// <summary>
    /// A missing key returns the default passed to the constructor.
    /// </summary>
    public float Value 
    {
        get
        {
            if (secure)
            {
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetFloat(Key) : defValue;
            }

            return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetFloat(Key) : defValue;
        }
        // Plain writes are saved immediately with PlayerPrefs.Save; secure writes are not.
        set
        {
            if (secure)
            {
                ObscuredPrefs.SetFloat(key, value);
            }
            else
            {
                PlayerPrefs.SetFloat(Key, value);
                PlayerPrefs.Save();
            }
        }
    }
}




public class PrefString : PrefBase
{
    public PrefString(string key, bool secure = false) : base(key, secure)
    {
    }

    public bool HasKey
    {
        get
        {
            return secure ? ObscuredPrefs.HasKey(Key) : PlayerPrefs.HasKey(Key);
        }
    }

    /// <summary>
    /// Returns null when the key is missing, so callers can tell an absent value from a stored
    /// empty string.
    /// </summary>
    public string StringValue
    {
        get
        {
            if (secure)
            {
                return ObscuredPrefs.HasKey(Key) ? ObscuredPrefs.GetString(Key) : null;
            }
            else
            {
                return PlayerPrefs.HasKey(Key) ? PlayerPrefs.GetString(Key) : null;
            }
        }
        set
        {
            // Assigning null deletes the key instead of storing anything, which matches the null
            // read for a missing key.
            if (value == null)
            {
                if (secure)
                {
                    ObscuredPrefs.DeleteKey(Key);
                }
                else
                {
                    PlayerPrefs.DeleteKey(Key);
                    PlayerPrefs.Save();
                }
            }
            else
            {
                if (secure)
                {
                    ObscuredPrefs.SetString(Key, value);
                }
                else
                {
                    PlayerPrefs.SetString(Key, value);
                    PlayerPrefs.Save();
                }
            }
        }
    }
}
