/*
 * Pools copies of one prefab under a root transform, using a factory that instantiates the prefab
 * and deactivates it straight away. The three ways to allocate differ only in whether they
 * activate the object and set its position and rotation first. Recycling moves the object back
 * under root and hides it. Release destroys whatever cacheStack still holds.
 */
using UnityEngine;

public class GameObjectPool : ObjectPool<GameObject>
{
    protected GameObject prefab;
    protected Transform root;

    public GameObjectPool(GameObject prefab, Transform root)
    {
        this.prefab = prefab;
        this.root = root;
        // New objects start inactive, so only the activating Allocate overloads make an object
        // visible; AllocateDontActive leaves that to the caller.
        factory = new CustomObjectFactory<GameObject>(FactoryMethod);
    }

    private GameObject FactoryMethod()
    {
        var o = GameObject.Instantiate(prefab, root);
        o.SetActive(false);
        return o;
    }
    public override GameObject Allocate()
    {
        var obj = base.Allocate();
        obj.SetActive(true);
        return obj;
    }

    public GameObject AllocateDontActive()
    {
        return base.Allocate();
    }

    /// <summary>
    /// just set position
    /// </summary>
    /// <param name="pos"></param>
    /// <returns></returns>
    public GameObject Allocate(Vector3 pos,Quaternion rotation)
    {
        var obj = base.Allocate();
        obj.transform.position = pos;
        obj.transform.rotation = rotation;
        obj.SetActive(true);
        return obj;
    }

    public override void Recycle(GameObject obj)
    {
        base.Recycle(obj);
        // Reparenting with worldPositionStays false keeps the object's local transform values
        // rather than its world pose.
        if (obj.transform.parent != root)
            obj.transform.SetParent(root, false);
        obj.SetActive(false);
    }

    public override void Release()
    {
        while(cacheStack.Count != 0)
        {
            GameObject.Destroy(cacheStack.Pop());
        }
    }
}
