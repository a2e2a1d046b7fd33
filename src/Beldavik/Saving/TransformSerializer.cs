/*
 * Copies a Transform's local position, rotation and scale into a TransformSaveData and back. The
 * values are local, so after loading the object sits in the same place relative to its parent.
 * That is not necessarily the same place in the world, if the parent has moved.
 */
using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saves and loads a Transform, so that a GameObjectSerializer listing its Transform keeps where
    /// the object is.
    /// </summary>
    [CustomSerializer(typeof(Transform))]
    public class TransformSerializer : IComponentSerializer
    {
        public ComponentStorage Save(Component component, SavePass savePass)
        {
            Transform transform = (Transform)component;

            TransformSaveData saveData = new TransformSaveData();
            saveData.savePass = savePass;
            saveData.localPosition = transform.localPosition;
            saveData.localRotation = transform.localRotation;
            saveData.localScale = transform.localScale;
            return saveData;
        }

        public void Load(Component component, ComponentStorage storage)
        {
            Transform transform = (Transform)component;
            // as gives null for any other kind of storage. In that case the error is logged and
            // the Transform is left unchanged.
            TransformSaveData saveData = storage as TransformSaveData;

            if (saveData == null)
            {
                Debug.LogError("Wrong save data for a Transform: " + storage.GetType().Name, component);
                return;
            }

            transform.localPosition = saveData.localPosition;
            transform.localRotation = saveData.localRotation;
            transform.localScale = saveData.localScale;
        }
    }
}
