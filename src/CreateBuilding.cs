/*
 * Scatters pooled buildings around this object at start and hands them back on removal. Start
 * takes building_num objects from the single-building pool, parents them here, and gives each a
 * random local position inside the min/max box and a random scale. Remove unparents and recycles
 * each one, then destroys this object.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreateBuilding : MonoBehaviour
{
    private List<GameObject> buildings = new List<GameObject>();
    public int building_num = 20;
    public Vector3 min_position = new Vector3(25, -170, -40), max_position = new Vector3(100, -50, 40);
    public float min_scale = 0.5f, max_scale = 2f;
    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < building_num; i++)
        {
            GameObject building = ObjectManager.Instance.singleBuildingPool.Get(null);
            building.SetActive(true);
            building.transform.parent = transform;
            // The first ten go to positive x and the rest mirror to negative x, so the default 20
            // puts ten on each side.
            building.transform.localPosition = new Vector3((i < 10 ? 1 : -1) * Random.Range(min_position.x, max_position.x), Random.Range(min_position.y, max_position.y), Random.Range(min_position.z, max_position.z));
            float scale = Random.Range(min_scale, max_scale);
            building.transform.localScale = new Vector3(scale, 1.005f * scale, scale);
            building.transform.localEulerAngles = Vector3.zero;

            buildings.Add(building);
        }
    }

    public void Remove()
    {
        for (int i = 0; i < buildings.Count; i++)
        {
            // Unparenting first keeps the pooled buildings from being destroyed along with this
            // object's children.
            buildings[i].transform.parent = null;
            ObjectManager.Instance.singleBuildingPool.Recycle(buildings[i]);
        }
        Destroy(gameObject);
    }

}
