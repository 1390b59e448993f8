/*
 * Holds one object pool for each registered obstacle or building prefab.
 */
using UnityEngine;

public class ObjectManager : MonoSingleton<ObjectManager> {
    public ObjectPool singleBuildingPool;
    public ObjectPool gateRowPool;
    public ObjectPool doorPool;
    public ObjectPool diamondPool;

    public void Init() {
        // Repeated Init calls keep the existing pools and the objects recycled into them.
        if (singleBuildingPool != null) {
            return;
        }
        singleBuildingPool = new ObjectPool(Resources.Load("Prefabs/Building") as GameObject);
        gateRowPool = new ObjectPool(Resources.Load("Prefabs/GateRow") as GameObject);
        doorPool = new ObjectPool(Resources.Load("Prefabs/Door") as GameObject);
        diamondPool = new ObjectPool(Resources.Load("Prefabs/Diamond") as GameObject);
    }
}
