/*
 * Holds process-wide state as statics: the loaded entrainment scripts, the current user and status
 * flags. It also provides lookups over the script array and saves and loads that array in binary
 * form. Lookups scan Scripts linearly and return the first match, or null after logging.
 * SerializeScripts writes the whole array to one file under the persistent data path, and
 * DeserializeScripts reads it back through a binder that limits which types may be created; both
 * report failure instead of throwing.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class Global
{
    /// <summary>
    /// FileFolder and DataFolder both resolve to Application.persistentDataPath, so files written
    /// through either land in the same folder.
    /// </summary>
    public static string FileFolder
    {
        get
        {
            return Application.persistentDataPath;
        }
    }
    public static string DataFolder
    {
        get
        {
            return Application.persistentDataPath;
        }
    }

    public static string WebScriptsFolder;


    public static string WebFilesFolder;


    public static EntrainmentScript[] Scripts;


    /// <summary>
    /// A null array and an empty array are treated alike: an error is logged and null returned. A
    /// missing id is logged only at normal level and also returns null.
    /// </summary>
    public static EntrainmentScript GetEntrainmentScriptByID(int id)
    {
        if (Scripts == null)
        {
            Debug.LogError("No scripts initialised");
            return null;
        }
        if (Scripts.Length == 0)
        {
            Debug.LogError("No scripts initialised");
            return null;
        }
        for (int i = 0; i < Scripts.Length; i++)
        {
            if (Scripts[i].id == id)
            {
                return Scripts[i];
            }
        }
        Debug.Log("No script found with id " + id);
        return null;
    }

    /// <summary>
    /// Length arrives in minutes and is compared in seconds, so 15 is matched against a script
    /// length of 900. The category is lowercased first, so a stored category matches only if it is
    /// lowercase.
    /// </summary>
    public static EntrainmentScript GetSingleScript(string category, int length)
    {
        category = category.ToLower();
        length *= 60;
        for (int i = 0; i < Scripts.Length; i++)
        {
            if (Scripts[i].category == category && Scripts[i].length == length)
            {
                //this is the script we want
                return Scripts[i];
            }
        }
        Debug.LogError("Script not found for category " + category + " and length " + length);
        return null;
    }

    /// <summary>
    /// Exact, case-sensitive name comparison; the first match wins.
    /// </summary>
    public static EntrainmentScript GetEntrainmentScriptByName(string name)
    {
        for (int i = 0; i < Scripts.Length; i++)
        {
            if (Scripts[i].name == name)
            {
                return Scripts[i];
            }
        }
        Debug.LogError("Script not found with name " + name);
        return null;
    }


    public static User CurrentUser;

    /// <summary>
    /// Copies the frequency map into every script sharing the id, not only the first, and does
    /// nothing when none matches.
    /// </summary>
    public static void AddKeyframeDataToScript(EntrainmentScript ScriptWithData, int id)
    {
        for (int i = 0; i < Scripts.Length; i++)
        {
            if(Scripts[i].id == id)
            {
                Scripts[i].CopyFrequencyMap(ScriptWithData);
            }
        }
    }

    public static bool IsSetup;
    public static bool IsLoggedIn;
    public static bool IsPremium;
    public static bool HasInternet;


    /// <summary>
    /// File.Create overwrites any earlier save; any exception is logged and turned into false.
    /// </summary>
    public static bool SerializeScripts()
    {
        try
        {
            FileStream file = File.Create(DataFolder + "/SavedScripts.wavesfm");
            BinaryFormatter bf = new BinaryFormatter();
            bf.Serialize(file, Scripts);
            file.Close();
            return true;
        }
        catch (System.Exception e)
        {
            Debug.LogError("Failed to save scripts with error message " + e.Message);
            return false;
        }

    }
    /// <summary>
    /// success is false both when the file is absent and when reading or type binding fails; in
    /// both cases null is returned.
    /// </summary>
    public static EntrainmentScript[] DeserializeScripts(out bool success)
    {
        if (File.Exists(DataFolder + "/SavedScripts.wavesfm"))
        {
            try
            {
                using (FileStream fileStream = File.Open(DataFolder + "/SavedScripts.wavesfm", FileMode.Open))
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    // Every type named in the stream goes through the binder, and a refused type
                    // throws, which the catch below turns into success = false.
                    bf.Binder = new SavedScriptsBinder();
                    EntrainmentScript[] SavedScripts = (EntrainmentScript[])bf.Deserialize(fileStream);
                    success = true;
                    return SavedScripts;
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("Retreiving saved scripts failed with error message " + e.Message);
                success = false;
            }
        }
        success = false;
        return null;
    }

    /// <summary>
    /// Resolves each serialized type name to a runtime type and throws SerializationException when
    /// the type cannot be found or is not allowed.
    /// </summary>
    private sealed class SavedScriptsBinder : SerializationBinder
    {
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
            if (type == null || !IsAllowed(type))
            {
                throw new SerializationException("Type not allowed in saved scripts: " + typeName);
            }
            return type;
        }

        /// <summary>
        /// Rules apply in order: an array is judged by its element type (int[] as int); any
        /// delegate type is refused, even from this assembly; a generic type is refused if any type
        /// argument is refused. Types from the assembly holding Global are accepted, and from the
        /// core library only the System and System.Collections.Generic namespaces pass.
        /// </summary>
        private static bool IsAllowed(System.Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (typeof(System.Delegate).IsAssignableFrom(type) || type.FullName == "System.DelegateSerializationHolder")
            {
                return false;
            }
            if (type.IsGenericType)
            {
                foreach (System.Type argument in type.GetGenericArguments())
                {
                    if (!IsAllowed(argument))
                    {
                        return false;
                    }
                }
            }
            if (type.Assembly == typeof(Global).Assembly)
            {
                return true;
            }
            return type.Assembly == typeof(object).Assembly
                && (type.Namespace == "System" || type.Namespace == "System.Collections.Generic");
        }
    }
}
