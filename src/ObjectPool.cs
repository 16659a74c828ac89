/*
 * Recycles objects: GetObject reuses an idle item from objectPool or calls the generator.
 * Handed-out items are tracked in objects.
 */
using System;
using System.Collections.Generic;

public class ObjectPool<T>
{
    Func<T> _objectGenerator;
    public List<T> objects { get { return _objects; } }
    public List<T> objectPool { get { return _objectPool; } }

    List<T> _objects = new List<T>();
    List<T> _objectPool = new List<T>();

    public ObjectPool(Func<T> objectGenerator)
    {
        if (objectGenerator == null) throw new ArgumentNullException("objectGenerator");

        _objectGenerator = objectGenerator;
    }

    public virtual T GetObject()
    {
        if (_objectPool.Count > 0)
        {
            var item = _objectPool.GetLastObject();
            _objectPool.Remove(item);
            _objects.Add(item);
            return item;
        }

        var result = _objectGenerator();
        _objects.Add(result);

        return result;
    }

    /// <summary>
    /// The item is added to the idle list even if it was never handed out or was already returned,
    /// so duplicates can be handed out again.
    /// </summary>
    public void PutObject(T item)
    {
        _objectPool.Add(item);
        _objects.Remove(item);
    }
}
