using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {
    private GameObject prefab;
    private Stack<GameObject> pool = new Stack<GameObject>();

    public ObjectPool(GameObject prefab) {
        this.prefab = prefab;
    }

    /// <summary>
    /// Hands out an inactive copy of the prefab, reusing a recycled one when there is one.
    /// </summary>
    public GameObject Get(Transform parent) {
        GameObject go;
        if (pool.Count > 0) {
            go = pool.Pop();
        } else {
            go = Object.Instantiate(prefab);
            go.SetActive(false);
        }
        go.transform.SetParent(parent, false);
        return go;
    }

    public void Recycle(GameObject go) {
        go.SetActive(false);
        pool.Push(go);
    }
}
