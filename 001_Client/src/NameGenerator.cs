/*
 * Produces random player names from first and last name lists read from names.json in the
 * streaming assets folder. The lists load on first use through m_Names. GetName picks a first and
 * a last name independently, so any pairing can occur.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class NameGenerator : MonoBehaviour
{
    public class PlayerName
    {
        public string FirstName;
        public string LastName;
        public string FullName
        {
            get { return FirstName + " " + LastName; }
        }
    }

    class Names
    {
        public List<string> firstNames;
        public List<string> lastNames;
    }

    static Names __Names;
    static Names m_Names
    {
        get
        {
            if (__Names == null)
                LoadNames();

            return __Names;
        }
    }

    static System.Random random = new System.Random();
    public static PlayerName GetName()
    {
        // Random.Next excludes its upper bound, so every index drawn is valid; an empty list makes
        // the indexer throw.
        return new PlayerName { FirstName = m_Names.firstNames[random.Next(0, m_Names.firstNames.Count)], LastName = m_Names.lastNames[random.Next(0, m_Names.lastNames.Count)] };
    }

    public static void LoadNames()
    {
        string json = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "names.json"));
        __Names = JsonConvert.DeserializeObject<Names>(json);
    }
}
