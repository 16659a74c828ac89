/*
 * Object pool of actors that calls Reset on each one it hands out. Its Update advances every entry
 * in the base pool's objects list and hands back any actor that became obsolete, detaching it from
 * its container.
 */
using System;

public class ActorPool : ObjectPool<Actor>
{
    public ActorPool(Func<Actor> objectGenerator) : base(objectGenerator)
    {
    }

    public override Actor GetObject()
    {
        Actor actor = base.GetObject();
        actor.Reset();
        return actor;
    }

    public void Update(float time, float offsetX, float offsetY)
    {
        // Iterating from the end keeps the remaining indexes valid if PutObject removes the
        // current entry.
        for (int i = objects.Count - 1; i >= 0; i--)
        {
            Actor actor = objects[i];
            actor.Update(time, offsetX, offsetY);
            if (actor.obsolete)
            {
                PutObject(actor);
                actor.RemoveFromContainer();
            }
        }
    }
}
