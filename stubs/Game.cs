/*
 * Stand-in for the game: the world state, save data and item database that the mod reads, the car
 * parts it shows, and the helpers that build a world for the example and the tests (NewWorld,
 * Spawn, carscript.New).
 */
using System.Collections.Generic;
using UnityEngine;

public class mainscript
{
    public static mainscript M;

    public bool load;
    public int seed;
    public playerscript player = new playerscript();
    public napszakscript napszak = new napszakscript();

    /// <summary>
    /// Starts an empty world: a player with a camera, the item database and no saved items.
    /// </summary>
    public static void NewWorld()
    {
        World.Clear();
        M = new mainscript();
        M.player.Cam = new GameObject("camera").AddComponent<Camera>();
        savedatascript.d = new savedatascript();
        itemdatabase.d = new itemdatabase();
    }
}

public class playerscript
{
    public Camera Cam;
    public carscript Car;
}

/// <summary>
/// The day-night cycle: the day's length dt, the night's length nt and the time t into the cycle.
/// </summary>
public class napszakscript
{
    public float dt = 960, nt = 480, t;
}

public class savedatascript
{
    public static savedatascript d;

    public Dictionary<int, tosaveitemscript> toSaveStuff = new Dictionary<int, tosaveitemscript>();

    /// <summary>
    /// Copies a template, gives the copy its save id, adds it to the save data and activates it.
    /// </summary>
    public static GameObject Spawn(GameObject template, int idInSave)
    {
        GameObject item = Object.Instantiate(template);
        tosaveitemscript s = item.GetComponent<tosaveitemscript>();
        s.idInSave = idInSave;
        d.toSaveStuff[idInSave] = s;
        item.SetActive(true);
        return item;
    }
}

public class itemdatabase
{
    public static itemdatabase d;

    public GameObject gradio01 = template("gradio01", 1), gradio02 = template("gradio02", 2), gcar02fldoor = template("gcar02fldoor", 3);

    public itemdatabase()
    {
        part(gradio01, 6, 3).AddComponent<MeshRenderer>().material.name = "metal grey";
        part(gradio01, 6, 3).AddComponent<MeshRenderer>().material.name = "rubber";
        part(gradio02, 7);
        part(gradio02, 6, 5).AddComponent<MeshRenderer>().material.name = "radio panel";
        part(gcar02fldoor, 0, 9, 1, 1).AddComponent<MeshRenderer>().material.name = "door trim";
    }

    /// <summary>
    /// An item template with its id, inactive so that no behaviour on it ever starts.
    /// </summary>
    static GameObject template(string name, int id)
    {
        GameObject t = new GameObject(name);
        t.SetActive(false);
        t.AddComponent<tosaveitemscript>().id = id;
        t.AddComponent<pickupable>();
        return t;
    }

    /// <summary>
    /// The child at the path of child indexes, adding the children that the path needs.
    /// </summary>
    static GameObject part(GameObject o, params int[] path)
    {
        Transform t = o.transform;
        foreach (int i in path)
        {
            while (t.childCount <= i)
                new GameObject().transform.SetParent(t, false);
            t = t.GetChild(i);
        }
        return t.gameObject;
    }
}

public class tosaveitemscript : MonoBehaviour
{
    public int id, idInSave;
}

public class pickupable : MonoBehaviour { }

public class carscript : MonoBehaviour
{
    public bool ignition, ledHeadlight, ledHeadlight2, ledBattery;
    public float speed, distance;
    public int gear;
    public enginescript Engine;
    public tankscript Tank;
    public coolantscript coolant;

    /// <summary>
    /// A car as one object with its engine, fuel tank and cooling, and with an oil tank and a
    /// coolant tank when asked for.
    /// </summary>
    public static carscript New(bool oilTank, bool coolantTank)
    {
        carscript car = new GameObject("car").AddComponent<carscript>();
        car.Engine = car.gameObject.AddComponent<enginescript>();
        car.Tank = car.gameObject.AddComponent<tankscript>();
        car.coolant = car.gameObject.AddComponent<coolantscript>();
        if (oilTank)
            car.Engine.T = car.gameObject.AddComponent<tankscript>();
        if (coolantTank)
            car.coolant.coolant = car.gameObject.AddComponent<tankscript>();
        return car;
    }
}

public class enginescript : MonoBehaviour
{
    public float rpm, temp, maxOptimalTemp2;
    public bool ignition;
    public tankscript T;
}

public class tankscript : MonoBehaviour
{
    public fluidcontainer F = new fluidcontainer();
}

public class fluidcontainer
{
    public float amount;

    public float GetAmount()
    {
        return amount;
    }
}

public class coolantscript : MonoBehaviour
{
    public tankscript coolant;
}
