using System;
using System.Collections.Generic;
using UnityEngine;

namespace ColorTwist
{
    /// <summary>
    /// The character models the player can pick, found by model name.
    /// </summary>
    [Serializable]
    public class CharactersDictionary
    {
        [Serializable]
        public class Character
        {
            public GameObject CharacterModel;
        }

        public List<GameObject> Characters = new List<GameObject>();
        public Character CharacterDefault = new Character();

        private Dictionary<string, GameObject> m_Dict;

        /// <summary>
        /// Built from Characters on first use.
        /// </summary>
        public Dictionary<string, GameObject> Dict
        {
            get
            {
                if (m_Dict == null)
                {
                    m_Dict = new Dictionary<string, GameObject>();
                    foreach (GameObject character in Characters)
                    {
                        m_Dict[character.name] = character;
                    }
                }
                return m_Dict;
            }
        }
    }
}
