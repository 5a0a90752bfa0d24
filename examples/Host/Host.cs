/*
 * Does the host's part for the mod, standing in for the game and its mod loader: builds a small
 * world from key=value arguments, loads AlviVex.dll from its own folder as the loader does, runs
 * frames and prints what each radio shows. The arguments are listed in the README.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TLDLoader;
using TMPro;
using UnityEngine;

public static class Host
{
    public static void Main(string[] args)
    {
        foreach (string line in Run(args))
            Console.WriteLine(line);
    }

    public static List<string> Run(params string[] args)
    {
        Dictionary<string, string> given = args.Select(a => a.Split('=')).ToDictionary(a => a[0], a => a[1]);
        string arg(string key, string otherwise) => given.TryGetValue(key, out string value) ? value : otherwise;
        float number(string key, string otherwise = "0") => float.Parse(arg(key, otherwise), CultureInfo.InvariantCulture);
        bool on(string key, string otherwise) => arg(key, otherwise) == "1";
        List<GameObject> spawn(string key, string otherwise) => arg(key, otherwise).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
            .Select(id => savedatascript.Spawn(itemdatabase.d.gradio02, int.Parse(id))).ToList();

        // The game: a world, then the radios of the save, read before the mods hook in.
        mainscript.NewWorld();
        mainscript.M.seed = int.Parse(arg("seed", "1"));
        mainscript.M.load = on("load", "0");
        mainscript.M.napszak.t = number("time", "0.5") * (mainscript.M.napszak.dt + mainscript.M.napszak.nt);
        List<GameObject> radios = spawn("radios", "1,2,3,4,5,6,7,8");

        // The mod loader.
        string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
        Type type = Assembly.LoadFrom(Path.Combine(folder, "AlviVex.dll")).GetTypes().First(t => t.IsSubclassOf(typeof(Mod)));
        Mod mod = (Mod)Activator.CreateInstance(type);
        List<string> lines = new List<string> { $"{mod.ID}: {mod.Name} by {mod.Author}, version {mod.Version}" };
        if (mod.LoadInDB)
            mod.dbLoad();
        if (mod.LoadInMenu)
            mod.OnMenuLoad();
        mod.OnLoad();

        // The world after the mods: radios bought new, and the player's car.
        radios.AddRange(spawn("new", ""));
        carscript car = carscript.New(arg("oil", "0") != "none", arg("coolant", "0") != "none");
        mainscript.M.player.Car = car;
        car.ignition = on("ignition", "1");
        car.speed = number("speed");
        car.distance = number("distance");
        car.gear = (int)number("gear");
        car.ledHeadlight = on("headlight", "0");
        car.ledHeadlight2 = on("headlight2", "0");
        car.ledBattery = on("battery", "0");
        car.Engine.ignition = on("engine", "1");
        car.Engine.rpm = number("rpm");
        car.Engine.temp = number("temp");
        car.Engine.maxOptimalTemp2 = number("maxtemp", "93");
        car.Tank.F.amount = number("fuel");
        if (car.Engine.T != null)
            car.Engine.T.F.amount = number("oil");
        if (car.coolant.coolant != null)
            car.coolant.coolant.F.amount = number("coolant");
        if (arg("engine", "1") == "none")
            UnityEngine.Object.Destroy(car.Engine);
        if (on("fitted", "1"))
            radios.ForEach(r => r.transform.SetParent(car.transform, false));

        for (int frame = int.Parse(arg("frames", "1")); frame > 0; frame--)
        {
            mod.Update();
            World.RunFrame();
        }
        lines.AddRange(radios.Select(Describe));
        return lines;
    }

    /// <summary>
    /// The radio's save id, then "radio" when it is not a dashboard, or whether the readouts show,
    /// their eight texts, and the headlight and battery lights' colours.
    /// </summary>
    public static string Describe(GameObject radio)
    {
        string id = radio.GetComponent<tosaveitemscript>().idInSave + " ";
        if (radio.transform.childCount < 9)
            return id + "radio";
        Transform model = radio.transform.GetChild(8), readouts = model.GetChild(5);
        IEnumerable<string> texts = Enumerable.Range(0, 8).Select(i => $"\"{readouts.GetChild(i).GetComponent<TextMeshProUGUI>().text}\"");
        string light(int i) => model.GetChild(3).GetChild(i).GetComponent<MeshRenderer>().material.color.ToString();
        return id + (readouts.gameObject.activeSelf ? "dashboard shown " : "dashboard hidden ") + string.Join(" ", texts) + $" {light(0)} {light(8)}";
    }
}
