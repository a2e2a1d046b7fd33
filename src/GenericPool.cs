using System;
using System.Collections.Generic;

//---------------------------------------------------------------
/// <summary>
/// Reuses objects made by a factory delegate. The owner gets objects with GetObject and gives
/// them back with FreeObject.
/// </summary>
//---------------------------------------------------------------
public class GenericPool<T> where T : class
{
    //--------------------------------------------------------------
    // Attributes
    //--------------------------------------------------------------

    /// <summary>
    /// Makes a new object when none is free.
    /// </summary>
    private readonly Func<T> m_create;

    /// <summary>
    /// Optional: called on an object given back to the pool.
    /// </summary>
    private readonly Action<T> m_free;

    /// <summary>
    /// Optional: called on a free object before it is handed out again.
    /// </summary>
    private readonly Action<T> m_reuse;

    /// <summary>
    /// Objects waiting to be reused.
    /// </summary>
    private readonly Stack<T> m_freeObjects = new Stack<T>();

    //--------------------------------------------------------------
    // Methods
    //--------------------------------------------------------------

    /// <summary>
    /// Creates a pool.
    /// </summary>
    /// <param name="create">Makes a new object.</param>
    /// <param name="free">Optional: called when an object is given back.</param>
    /// <param name="reuse">Optional: called when a given-back object is handed out again.</param>
    public GenericPool(Func<T> create, Action<T> free, Action<T> reuse)
    {
        m_create = create;
        m_free = free;
        m_reuse = reuse;
    }

    /// <summary>
    /// Hands out a free object, or a new one.
    /// </summary>
    public T GetObject()
    {
        while (m_freeObjects.Count > 0)
        {
            T obj = m_freeObjects.Pop();

            // Unity objects destroyed while waiting in the pool are dropped.
            if (IsDestroyed(obj))
                continue;

            if (m_reuse != null)
                m_reuse(obj);
            return obj;
        }

        return m_create();
    }

    /// <summary>
    /// Gives an object back to the pool. Giving the same object back twice does nothing.
    /// </summary>
    public void FreeObject(T obj)
    {
        if (obj == null || m_freeObjects.Contains(obj))
            return;

        if (m_free != null)
            m_free(obj);
        m_freeObjects.Push(obj);
    }

    private static bool IsDestroyed(T obj)
    {
        UnityEngine.Object unityObject = obj as UnityEngine.Object;
        return (object)unityObject != null && unityObject == null;
    }
}
