// Stands for UMA.UMAData of the UMA avatar builder: an avatar's data, with its recipe (race, DNA, slots with their
// overlays and colours). Dirty marks it for a rebuild; the build happens on its next frame (UMA builds over frames): the
// first build makes the body renderer and raises OnCharacterCreated, later ones raise OnCharacterUpdated. Nothing is
// meshed or textured.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UMA
{
    public class UMAData : MonoBehaviour
    {
        /// <summary>An avatar recipe: race, DNA and slots.</summary>
        public class UMARecipe
        {
            readonly List<UMADnaBase> m_dna = new List<UMADnaBase>();

            public RaceData raceData;

            public SlotData[] slotDataList = new SlotData[0];

            public void SetRace(RaceData raceData) { this.raceData = raceData; }

            /// <summary>Adds DNA; DNA of a type already in the recipe replaces it.</summary>
            public void AddDna(UMADnaBase dna)
            {
                m_dna.RemoveAll(d => d.GetType() == dna.GetType());
                m_dna.Add(dna);
            }

            /// <summary>The recipe's DNA of that type, or null.</summary>
            public T GetDna<T>() where T : UMADnaBase
            {
                foreach (UMADnaBase dna in m_dna)
                {
                    T found = dna as T;
                    if (found != null) return found;
                }
                return null;
            }
        }

        /// <summary>True while the avatar waits to be rebuilt; its renderer may then be replaced.</summary>
        public bool dirty;

        public SkinnedMeshRenderer myRenderer;

        public UMAGeneratorBase umaGenerator;

        public UMARecipe umaRecipe = new UMARecipe();

        bool m_created;

        public event Action<UMAData> OnCharacterCreated;

        public event Action<UMAData> OnCharacterUpdated;

        /// <summary>Marks the avatar for a rebuild of its DNA, textures and/or meshes.</summary>
        public void Dirty(bool dnaDirty, bool textureDirty, bool meshDirty)
        {
            if (dnaDirty || textureDirty || meshDirty) dirty = true;
        }

        void Update()
        {
            if (!dirty) return;
            dirty = false;
            if (!m_created)
            {
                m_created = true;
                if (myRenderer == null)
                {
                    var rendererObject = new GameObject("UMARenderer");
                    rendererObject.transform.SetParent(transform, false);
                    myRenderer = rendererObject.AddComponent<SkinnedMeshRenderer>();
                }
                if (OnCharacterCreated != null) OnCharacterCreated(this);
            }
            else if (OnCharacterUpdated != null)
            {
                OnCharacterUpdated(this);
            }
        }
    }
}
