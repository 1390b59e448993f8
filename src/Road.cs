/*
 * Lays obstacles along the road when initObstacle is called, drawing each from an ObjectManager
 * pool and recording in obstacles which pool it came from, so that remove can hand every piece
 * back before destroying the road. Slots fall every obstacle_space along local z, and each slot
 * becomes a gate row, a door or a diamond sized to width.
 */
using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;

public class Road : MonoBehaviour {
    /// <summary>
    /// The road's width: 5 or 9. Roads run straight along their local z, so local x is sideways.
    /// </summary>
    public float width = 5f;
    /// <summary>
    /// Gap between slots: on a road of length 200 the first road gets slots at 60, 100 and 140, and
    /// a later road at 30, 70, 110 and 150, all short of 180.
    /// </summary>
    public float obstacle_space = 40f;
    private Dictionary<GameObject, ObjectPool> obstacles = new Dictionary<GameObject, ObjectPool>();

    /// <summary>
    /// Kinds 0, 1, 2 and 4 lay gate rows, doors and diamonds alike; kind 3 lays none. The first
    /// road keeps the stretch where the ball waits clear.
    /// </summary>
    public void initObstacle(int kind, bool isFirstIn) {
        if (kind == 3) {
            return;
        }
        float length = GetComponent<SplineComputer>().CalculateLength();
        for (float z = isFirstIn ? 60f : 30f; z < length - 20f; z += obstacle_space) {
            // Rolls 0 to 9: 0 to 5 gives a gate row, 6 to 8 a door, 9 a diamond.
            int dice = Random.Range(0, 10);
            if (dice < 6) {
                addGateRow(z);
            } else if (dice < 9) {
                addDoor(z);
            } else {
                // Keeps the diamond 0.5 inside each edge, so x runs from -2 to 2 on a width-5
                // road.
                add(ObjectManager.Instance.diamondPool, new Vector3(Random.Range(0.5f - width / 2, width / 2 - 0.5f), 0, z));
            }
        }
    }

    private GameObject add(ObjectPool pool, Vector3 localPosition) {
        GameObject obstacle = pool.Get(transform);
        obstacle.transform.localPosition = localPosition;
        obstacle.transform.localEulerAngles = Vector3.zero;
        obstacle.SetActive(true);
        obstacles[obstacle] = pool;
        return obstacle;
    }

    /// <summary>
    /// One to three gates across the road, with the ThroughCollider just behind them.
    /// </summary>
    private void addGateRow(float z) {
        GameObject row = add(ObjectManager.Instance.gateRowPool, new Vector3(0, 0, z));
        Gate[] gates = row.GetComponentsInChildren<Gate>(true);
        ThroughCollider through = row.GetComponentInChildren<ThroughCollider>(true);
        through.GetComponent<BoxCollider>().size = new Vector3(width, 2f, 1f);
        through.gateList.Clear();
        int num = Random.Range(1, gates.Length + 1);
        // One row in eight marks one of its active gates special; -1 matches no index.
        int special = Random.Range(0, 8) == 0 ? Random.Range(0, num) : -1;
        float lane = width / num;
        for (int i = 0; i < gates.Length; i++) {
            gates[i].gameObject.SetActive(i < num);
            if (i < num) {
                // Equal lanes: width 5 with two gates puts the centres at -1.25 and 1.25, and each
                // gate's collider takes 90% of its lane.
                gates[i].transform.localPosition = new Vector3(lane * (i + 0.5f) - width / 2, 0, 0);
                gates[i].GetComponent<BoxCollider>().size = new Vector3(lane * 0.9f, 2f, 1f);
                gates[i].Init((Shape)Random.Range(0, 3), i == special);
                through.gateList.Add(gates[i]);
            }
        }
    }

    private void addDoor(float z) {
        float range = (width - 2.6f) / 2;
        GameObject holder = add(ObjectManager.Instance.doorPool, new Vector3(Random.Range(-range, range), 0, z));
        holder.GetComponentInChildren<Door>().fit(width);
    }

    public void remove() {
        foreach (KeyValuePair<GameObject, ObjectPool> obstacle in obstacles) {
            // Unparented first, since destroying the road would otherwise destroy the pooled
            // pieces with it.
            obstacle.Key.transform.parent = null;
            obstacle.Value.Recycle(obstacle.Key);
        }
        obstacles.Clear();
        GetComponentInChildren<CreateBuilding>(true).Remove();
        Destroy(gameObject);
    }
}
