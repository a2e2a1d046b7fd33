using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A scene load of the game's SceneManager. It waits one frame, raises AboutToStart while the old
    /// scene still exists, lets the engine switch scenes and removes itself.
    /// </summary>
    public class SceneLoadingOperation : MonoBehaviour, ILoadingOperation
    {
        private AsyncOperation m_operation;

        public event UnityAction<ILoadingOperation> AboutToStart;

        internal void Begin(AsyncOperation operation)
        {
            m_operation = operation;
            StartCoroutine(Load());
        }

        private IEnumerator Load()
        {
            yield return null;

            if (AboutToStart != null)
            {
                AboutToStart.Invoke(this);
            }

            m_operation.allowSceneActivation = true;
            yield return m_operation;

            Destroy(gameObject);
        }
    }
}
