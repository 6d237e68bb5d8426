/*
 * Reads save data left in an older preferences file, all_prefs.pref, through one static
 * file-backed IPrefsStorage shared by every method. Each value sits under a key made of a slot
 * prefix from GetPrefix plus a fixed suffix such as script_index or save_name. HaveOldSaves loads
 * the file and probes the auto and manual slots, and LoadScriptPartState loads it again and parses
 * one slot into an OldSaveData. The name, time and location getters do not call Load themselves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using OldSaves;

namespace OldSaves
{
    public class GameSaveLoad
    {

        #region Public Members

        public const string PREF_FLAGS_SAVE = "odl_pref_flags";

        public enum  SaveSlotType
        {
            Auto = 0,
            Manual,
            OnExit
        }

        /// <summary>
        /// One named integer counter parsed from the script_counters string, starting as an empty
        /// name with value 0.
        /// </summary>
        public class ScriptCounterData
        {

            public ScriptCounterData ()
            {
                name = string.Empty;
                value = 0;
            }

            public string name;
            public int value;
        }

        public class OldSaveData
        {
            public int Episode;
            public int ScriptId;
            public List<string> Flags;
            public List<ScriptCounterData> Counters;
        }

        /// <summary>
        /// Auto with index 2 gives auto2_, Manual with index 0 gives manu0_, OnExit gives exit for
        /// any index and with no trailing underscore, and an unlisted value gives an empty prefix.
        /// </summary>
        public static string GetPrefix (SaveSlotType slotType, int idx)
        {
            switch (slotType) {
            case SaveSlotType.Auto: 
                return "auto" + idx.ToString () + "_";
            case SaveSlotType.Manual: 
                return "manu" + idx.ToString () + "_";
            case SaveSlotType.OnExit:
                return "exit";
            default:
                return string.Empty;

            } 
	
        }

        public static void Clear ()
        {
            _fileStorage.DeleteAll ();
        }

        public static bool HaveOldSaves ()
        {
            // A failure to load the preferences file counts as having no old saves.
            try {
                _fileStorage.Load ("all_prefs.pref");
            } catch {
                return false;
            }
            // A save counts when any of auto slots 0 to 3 or manual slots 0 to 3 has a non-empty
            // save_name.
            for (int i = 0; i < 4; i++) {
                if (!string.IsNullOrEmpty (GetSaveStateName (SaveSlotType.Auto, i)))
                    return true;
                if (!string.IsNullOrEmpty (GetSaveStateName (SaveSlotType.Manual, i)))
                    return true;
            }
            return false;
        }

        #endregion

        #region Saving And Loading State

        public static OldSaveData LoadScriptPartState (SaveSlotType slotType, int idx)
        {
            string prefix = GetPrefix (slotType, idx);
		
            return LoadScriptState (prefix, false);
        }

        #endregion

        #region Utility

        /// <summary>
        /// Load the script state
        /// </summary>
        /// <param name="prefix">prefix which all saves state get</param>
        /// <param name="load_on_start">load or save</param>
        static OldSaveData LoadScriptState (string prefix, bool load_on_start)
        { 
            _fileStorage.Load ("all_prefs.pref");
            OldSaveData data = new OldSaveData ();
            Debug.Log ("LOADING SCRIPT INDEX");
		
            data.Episode = _fileStorage.GetInt (prefix + "current_episode", 0);
            data.ScriptId = _fileStorage.GetInt (prefix + "script_index", 0);

            // The empty check keeps an absent value from becoming a list holding one empty flag.
            string flags_str = _fileStorage.GetString (prefix + "script_flags", string.Empty);
            data.Flags = new List<string> ();
            if (flags_str != string.Empty)
                data.Flags.AddRange (flags_str.Split (','));

            // Counters are name:value pairs each closed by a comma. For hp:5,gold:12, the loop
            // finds the colon at 2 and reads hp, reads 5 up to the comma at 4, moves ptr to 5,
            // then reads gold and 12 and stops at ptr 13.
            string counter_str = _fileStorage.GetString (prefix + "script_counters", string.Empty);
            data.Counters = new List<ScriptCounterData> ();
            if (counter_str != string.Empty) {
                int ptr = 0;
                while (ptr + 1 < counter_str.Length) {
                    int separator;
                    ScriptCounterData elem = new ScriptCounterData ();
                
                    separator = counter_str.IndexOf (':', ptr);
                    // An empty name or no further colon ends parsing, keeping the counters read so
                    // far.
                    if (separator == -1 || separator <= ptr) {
                        break;
                    }
                    string var = counter_str.Substring (ptr, separator - ptr);
                    elem.name = var;
                
                    ptr = separator;
                    separator = counter_str.IndexOf (',', ptr);
                    // A last pair with no closing comma is dropped, and a non-integer value makes
                    // Convert.ToInt32 throw.
                    if (separator == -1 || separator + 1 <= ptr) {
                        break;
                    }
                    var = counter_str.Substring (ptr + 1, separator - ptr - 1);
                    elem.value = Convert.ToInt32 (var);
                    ptr = separator + 1;
                    data.Counters.Add (elem);
                }
            }
            return data;
        }



        #endregion

        public static string GetSaveStateTime (SaveSlotType slotType, int idx)
        {
		
            string prefix = GetPrefix (slotType, idx);
            return _fileStorage.GetString (prefix + "save_time", string.Empty);
        }

        public static string GetSaveStateName (SaveSlotType slotType, int idx)
        {
            string prefix = GetPrefix (slotType, idx);
            return _fileStorage.GetString (prefix + "save_name", string.Empty);
        }

        public static string GetSaveStateLocationName (SaveSlotType slotType, int idx)
        {
		
            string prefix = GetPrefix (slotType, idx);
            string name = prefix + "location_name";
            // Unlike time and name, a missing location falls back to the text empty.
            return _fileStorage.GetString (name, "empty");
        }

        #region Pref Flags

        public static void LoadPrefFlags ()
        {
        }

       
        #endregion

        static IPrefsStorage _fileStorage = new FilePrefsStorage ();
    }
}
