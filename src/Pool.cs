using System;
using System.Collections.Generic;
using UnityEngine;

//---------------------------------------------------------------
/// <summary>
/// Reuses instances of a template object. GetObject hands out a free instance (or a new clone
/// of the template); an instance goes back into the pool when it raises its Expired event.
/// </summary>
//---------------------------------------------------------------
public class Pool<T> where T : Component, IPoolable<T>
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// The object cloned for new instances.
    /// </summary>
    private readonly GameObject m_template;

    /// <summary>
    /// Instances handed out and not yet freed.
    /// </summary>
    private readonly List<T> m_activeObjects = new List<T>();

    /// <summary>
    /// Instances waiting to be reused.
    /// </summary>
    private readonly Stack<T> m_freeObjects = new Stack<T>();

    //--------------------------------------------------------------
    // Properties
    //--------------------------------------------------------------

    /// <summary>
    /// Gets whether any instance is handed out.
    /// </summary>
    public bool AnyActiveObjects
    {
        get { return m_activeObjects.Count > 0; }
    }

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    /// <summary>
    /// Creates a pool of clones of the template, which must carry a T component.
    /// </summary>
    /// <param name="template">Template object.</param>
    public Pool(GameObject template)
    {
        m_template = template;
    }

    /// <summary>
    /// Hands out an instance: a freed one when there is one, else a new clone of the template.
    /// </summary>
    /// <returns>The instance, restored for use; null when the pool has no usable template.</returns>
    public T GetObject()
    {
        T instance = null;

        // Instances destroyed while waiting in the pool are dropped.
        while (instance == null && m_freeObjects.Count > 0)
            instance = m_freeObjects.Pop();

        if (instance == null)
        {
            if (m_template == null)
            {
                Debug.LogError(string.Format("Pool<{0}>: no template to create an instance from.", typeof(T).Name));
                return null;
            }

            GameObject clone = UnityEngine.Object.Instantiate(m_template);
            instance = clone.GetComponent<T>();
            if (instance == null)
            {
                Debug.LogError(string.Format("Pool<{0}>: the template {1} has no {0} component.", typeof(T).Name, m_template.name));
                UnityEngine.Object.Destroy(clone);
                return null;
            }

            instance.Expired += FreeObject;
            instance.OnPooledInstanceCreated();
        }

        m_activeObjects.Add(instance);
        instance.OnPooledInstanceRestored();
        return instance;
    }

    /// <summary>
    /// Puts a handed-out instance back into the pool. Freeing an instance twice does nothing.
    /// </summary>
    /// <param name="instance">The instance.</param>
    public void FreeObject(T instance)
    {
        if ((object)instance == null || !m_activeObjects.Remove(instance))
            return;

        // A destroyed instance is only forgotten.
        if (instance == null)
            return;

        instance.OnPooledInstanceFreed();
        m_freeObjects.Push(instance);
    }

    /// <summary>
    /// Puts every handed-out instance back into the pool.
    /// </summary>
    public void FreeAllObjects()
    {
        foreach (T instance in m_activeObjects.ToArray())
            FreeObject(instance);
    }

    /// <summary>
    /// Calls the action on every handed-out instance.
    /// </summary>
    public void ForEachActiveObject(Action<T> action)
    {
        foreach (T instance in m_activeObjects.ToArray())
            action(instance);
    }

    /// <summary>
    /// Destroys every instance of the pool, handed out or free.
    /// </summary>
    public void Dispose()
    {
        var instances = new List<T>(m_activeObjects);
        instances.AddRange(m_freeObjects);
        m_activeObjects.Clear();
        m_freeObjects.Clear();

        foreach (T instance in instances)
        {
            if (instance != null)
            {
                instance.Expired -= FreeObject;
                UnityEngine.Object.Destroy(instance.gameObject);
            }
        }
    }
}
