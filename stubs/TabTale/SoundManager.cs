// Stand-in for the publishing SDK (TabTale): the sound device, which logs the sounds it would play.
using System.Collections.Generic;
using UnityEngine;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music
    }

    /// <summary>
    /// Ready at once and never dispatches soundManagerReadySignal. Layers start unmuted.
    /// </summary>
    public class SoundManager
    {
        public Signal soundManagerReadySignal = new Signal();

        private readonly HashSet<SoundLayer> m_MutedLayers = new HashSet<SoundLayer>();

        public bool IsLayerMuted(SoundLayer layer)
        {
            return m_MutedLayers.Contains(layer);
        }

        public void MuteSoundLayer(SoundLayer layer)
        {
            m_MutedLayers.Add(layer);
        }

        public void UnMuteSoundLayer(SoundLayer layer)
        {
            m_MutedLayers.Remove(layer);
        }

        public void PlaySound(string name, SoundLayer layer, bool loop = false)
        {
            if (!IsLayerMuted(layer))
            {
                Debug.Log("Sound: " + name);
            }
        }
    }
}
