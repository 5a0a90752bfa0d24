using System.Globalization;
using System.Linq;
using speedometer;
using TMPro;
using UnityEngine;
using Xunit;
using Speedometer = speedometer.DigitalSpeedometerMod.speedometer;

public class ModTests
{
    public ModTests()
    {
        // Decimal points and the clock in the expected strings assume the invariant culture; the
        // constructor runs before each test, so the en-US switch in the clock test is reset.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// What the example prints for radio 5, which world seed 1 turns into a dashboard, in a car
    /// built from the arguments.
    /// </summary>
    static string dashboard(params string[] args) => Host.Run(args.Concat(new[] { "radios=5" }).ToArray())[1];

    /// <summary>
    /// Only valid for a save id spawned in the current world.
    /// </summary>
    static GameObject radio(int idInSave) => savedatascript.d.toSaveStuff[idInSave].gameObject;

    [Fact]
    public void OnLoadGivesSavedRadiosOneSpeedometerEach()
    {
        mainscript.NewWorld();
        // The gradio01 item is the control: only gradio02 items get a speedometer, whether spawned
        // before dbLoad or after it.
        GameObject saved = savedatascript.Spawn(itemdatabase.d.gradio02, 1), other = savedatascript.Spawn(itemdatabase.d.gradio01, 2);
        DigitalSpeedometerMod mod = new DigitalSpeedometerMod();
        mod.dbLoad();
        GameObject bought = savedatascript.Spawn(itemdatabase.d.gradio02, 3);
        mod.OnLoad();
        Assert.Single(saved.GetComponents<Speedometer>());
        Assert.Single(bought.GetComponents<Speedometer>());
        Assert.Empty(other.GetComponents<Speedometer>());

        mainscript.NewWorld();
        // With load set, the radio spawned in the new world gets no speedometer from OnLoad.
        mainscript.M.load = true;
        saved = savedatascript.Spawn(itemdatabase.d.gradio02, 1);
        mod.OnLoad();
        Assert.Empty(saved.GetComponents<Speedometer>());
    }

    [Fact]
    public void LayerScriptFollowsTheRadiosLayer()
    {
        dashboard();
        radio(5).layer = 9;
        World.RunFrame();
        Assert.Equal(9, radio(5).transform.GetChild(8).GetChild(0).gameObject.layer);
    }

    [Fact]
    public void DbLoadLoadsThePrefabOnceAndGivesTheTemplateOneSpeedometer()
    {
        mainscript.NewWorld();
        // The prefab is static, so it is cleared first; the second dbLoad must keep the same
        // object.
        DigitalSpeedometerMod.sp_prefab = null;
        DigitalSpeedometerMod mod = new DigitalSpeedometerMod();
        mod.dbLoad();
        GameObject prefab = DigitalSpeedometerMod.sp_prefab;
        mod.dbLoad();
        Assert.Same(prefab, DigitalSpeedometerMod.sp_prefab);
        Assert.Equal(8, prefab.transform.GetChild(5).gameObject.GetComponentsInChildren<TextMeshProUGUI>().Length);
        Assert.NotNull(prefab.transform.GetChild(3).GetChild(8).GetComponent<MeshRenderer>());
        Assert.Single(itemdatabase.d.gradio02.GetComponents<Speedometer>());
        Assert.Single(savedatascript.Spawn(itemdatabase.d.gradio02, 1).GetComponents<Speedometer>());
    }

    [Fact]
    public void StartTurnsRadiosWhoseSeededDrawIsOneIntoDashboards()
    {
        // With world seed 0 the draw uses the save id squared: radio 6 is picked and radio 5 is not.
        Host.Run("seed=0", "radios=5,6", "fitted=0");
        // The unpicked radio keeps its eight children; the picked one gains the dashboard model at
        // index 8 and hides the first eight.
        Assert.Equal(8, radio(5).transform.childCount);
        Assert.True(radio(5).transform.GetChild(0).gameObject.activeSelf);
        Transform sp = radio(6).transform, model = sp.GetChild(8);
        Assert.All(Enumerable.Range(0, 8), i => Assert.False(sp.GetChild(i).gameObject.activeSelf));
        Assert.False(model.GetChild(5).gameObject.activeSelf);
        Assert.Same(itemdatabase.d.gcar02fldoor.transform.GetChild(0).GetChild(9).GetChild(1).GetChild(1).GetComponent<MeshRenderer>().material, model.GetChild(2).GetComponent<MeshRenderer>().material);
        Assert.NotNull(model.GetChild(0).GetComponent<layerScript>());
        Assert.Same(mainscript.M.player.Cam, model.GetChild(4).GetComponent<Canvas>().worldCamera);
    }

    [Fact]
    public void UpdateWritesTheCarsReadouts()
    {
        // Numbers are cut, not rounded: 88.7 shows 88 and 3000.9 shows 3000. Time 0.09375 of the
        // 1440-long cycle is 135, shown as 02 15.
        Assert.Equal("5 dashboard shown \"88\" \"3000\" \"f\" \"12.5\" \"12.34KM\" \"02 15\" \"|||\" \"3\" RGBA(0, 0, 5, 1) RGBA(5, 0, 0, 1)",
            dashboard("speed=88.7", "rpm=3000.9", "fuel=12.46", "distance=12.345", "time=0.09375", "gear=3", "temp=10", "maxtemp=93", "headlight=1", "battery=1"));
        Assert.EndsWith("\"12:00\" \"\" \"N\" RGBA(0, 5, 5, 1) RGBA(0, 0, 0, 1)", dashboard("gear=0", "headlight=1", "headlight2=1"));
        Assert.EndsWith("\"R\" RGBA(0, 0, 0, 1) RGBA(0, 0, 0, 1)", dashboard("gear=-1"));
    }

    [Fact]
    public void UpdateFollowsTheCarItSitsIn()
    {
        // The radio stays under the first car, so its readouts keep that car's gear 3 and its
        // temperature after the player's car changes.
        dashboard("gear=3", "temp=10");
        carscript car = mainscript.M.player.Car;
        mainscript.M.player.Car = carscript.New(true, true);
        car.Engine.temp = 0;
        World.RunFrame();
        Assert.EndsWith("\"\" \"3\" RGBA(0, 0, 0, 1) RGBA(0, 0, 0, 1)", Host.Describe(radio(5)));
    }

    [Fact]
    public void UpdateCyclesTheFluidReading()
    {
        // The fluid reading turns with frame count: oil 2.34 shows o 2.3 after 301 frames, coolant
        // 7.06 shows w 7.1 after 601.
        Assert.Contains("\"o\" \"2.3\"", dashboard("oil=2.34", "frames=301"));
        Assert.Contains("\"w\" \"7.1\"", dashboard("coolant=7.06", "frames=601"));
        Assert.Contains("\"w\"", dashboard("oil=none", "frames=302"));
    }

    [Fact]
    public void ReadoutsHideOutOfTheCarWithTheEngineOffOrWithoutAnEngine()
    {
        Assert.StartsWith("5 dashboard shown", dashboard());
        // Taking the radio out of the car hides the readouts on the next frame.
        radio(5).transform.SetParent(null, true);
        World.RunFrame();
        Assert.StartsWith("5 dashboard hidden", Host.Describe(radio(5)));
        Assert.StartsWith("5 dashboard hidden", dashboard("engine=0"));
        Assert.StartsWith("5 dashboard hidden", dashboard("engine=none"));
    }

    [Fact]
    public void ClockTakesTwelveOffOnlyInTwelveHourCultures()
    {
        // 0.75 of the day is 18:00; a twelve-hour culture shows 06:00.
        Assert.Contains("\"18:00\"", dashboard("time=0.75"));
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Assert.Contains("\"06:00\"", dashboard("time=0.75"));
    }

    [Fact]
    public void WithoutACoolantTankTheReadingGoesBackToFuelAfterTheOil()
    {
        Assert.Contains("\"f\"", dashboard("coolant=none", "frames=602"));
    }
}
