using System.Collections.Generic;
using UnityEngine;
using Dreamteck.Splines;

public class RoadManager : MonoSingleton<RoadManager> {
    public static string ROADS_PATH = "Roads/";
    public string[] road_names = { "road0", "road1", "road2", "road3" };
    public string bonus_road_name = "road_bonus";
    private int road_num;

    /// <summary>
    /// A random road; in SPEEDUP the challenge level's listed road while the list lasts.
    /// </summary>
    public SplineComputer getNextComputer() {
        GameManager manager = GameManager.Instance;
        string road_name = road_names[Random.Range(0, road_names.Length)];
        if (manager.getGameMode() == GameMode.SPEEDUP && road_num < GameData.CHALLENGE8_ROAD_LIST[manager.getModeLevel()].Length) {
            road_name = road_names[GameData.CHALLENGE8_ROAD_LIST[manager.getModeLevel()][road_num]];
        }
        road_num++;
        return create(road_name);
    }

    /// <summary>
    /// The level's named road for this count; a random one past the list, past level 19, or for a
    /// name that is not a road.
    /// </summary>
    public SplineComputer getNextLevelComputer() {
        List<string> list = GameData.Instance.getLevelRoadList();
        if (list != null && road_num < list.Count && Resources.Load(ROADS_PATH + list[road_num]) != null) {
            return create(list[road_num++]);
        }
        return getNextComputer();
    }

    public SplineComputer getNextSpeComputer() {
        return create(bonus_road_name);
    }

    private SplineComputer create(string road_name) {
        GameObject road = Instantiate(Resources.Load(ROADS_PATH + road_name)) as GameObject;
        road.name = road_name;
        road.SetActive(false);
        return road.GetComponent<SplineComputer>();
    }

    public int getRoadNum() {
        return road_num;
    }

    public void Zero() {
        road_num = 0;
    }
}
