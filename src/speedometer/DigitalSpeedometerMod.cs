/*
 * Turns some in-game radios into digital dashboards and keeps their readouts current while they
 * sit in a car. At database load, dbLoad reads the dashboard prefab into the shared static
 * sp_prefab and adds the speedometer component to the radio template. At world load, OnLoad adds
 * the component to saved radios of the same id. Each component's Start makes a seeded draw, and
 * about one radio in five swaps its own children for a copy of the prefab. Update then finds the
 * car the radio sits in every frame and writes speed, revs, a cycling fluid level, distance,
 * clock, gear, temperature bar and warning lights into that copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using TLDLoader;
using TMPro;

namespace speedometer
{
    //class to store mod info and methods
    public class DigitalSpeedometerMod : Mod
    {
        public override string ID => "AlviVex"; //Your mod ID
        public override string Name => "Digital Speedometer"; //You mod name
        public override string Author => "Dalsario :3"; //Your Username
        public override string Version => "2.2"; //Version
        public override bool UseAssetsFolder => true;

        /// <summary>
        /// Shared by every speedometer component, and loaded only once because dbLoad checks it for
        /// null. Start copies it, so it must be loaded before any converted radio starts.
        /// </summary>
        public static GameObject sp_prefab;

        public override void OnLoad()
        {
            // When mainscript.M.load is set, this returns without touching saved items.
            if (mainscript.M.load)
            {
                return;
            }
            else
            {
                // Walks every saved object and matches it on the save id of the gradio02 template,
                // so only radios of that kind get the component.
                foreach (KeyValuePair<int, tosaveitemscript> keyValuePair in savedatascript.d.toSaveStuff)
                {
                    if (keyValuePair.Value != null && keyValuePair.Value.id == itemdatabase.d.gradio02.GetComponent<tosaveitemscript>().id)
                    {
                        // The check keeps a second component off radios that already carry one.
                        // DisallowMultipleComponent on the class enforces the same rule.
                        if (keyValuePair.Value.gameObject.GetComponent<speedometer>() == null)
                        {
                            keyValuePair.Value.gameObject.AddComponent<speedometer>();
                        }
                    }
                }
            }
        }

        public override void OnGUI()
        {

        }

        public override void Update()
        {

        }

        public override void OnMenuLoad()
        {
        }

        public override bool LoadInMenu { get { return false; } }

        public override void dbLoad()
        {
            if (sp_prefab == null)
            {
                // The bundle is unloaded with false, which frees the bundle but keeps the prefab
                // that was just taken from it.
                AssetBundle b = LoadAssets.LoadBundle(this, "speedometer");
                sp_prefab = b.LoadAsset<GameObject>("speedometer.prefab");
                b.Unload(false);
            }

            // Adding the component to the database template means objects copied from that
            // template carry it too.
            if (itemdatabase.d.gradio02.GetComponent<speedometer>() == null)
                itemdatabase.d.gradio02.AddComponent<speedometer>();
        }

        public override bool LoadInDB { get { return true; } }

        int timerTemp = 0;
        float tempBiome = 0;

        [DisallowMultipleComponent]
        public class speedometer : MonoBehaviour
        {
            /// <summary>
            /// Raw gear number from the radio's car, where values of 1 and up are forward gears, 0
            /// is neutral and negatives are reverse.
            /// </summary>
            public int rawgear = 0;
            public string gear;

            /// <summary>
            /// Counts Update frames while the ignition is on and selects the fluid reading. The
            /// counter runs from 0 to 900 and then starts again.
            /// </summary>
            public float timer = 0;

            public bool turned = false;

            /// <summary>
            /// Number of bars last drawn in the engine-temperature bar.
            /// </summary>
            int cellDisplayed = 0;

            /// <summary>
            /// Stays null on radios that were not picked, and Update then returns at once.
            /// </summary>
            GameObject sp_model;

            int randomCh = 0;

            public int selected = 0;

            public carscript car = null;

            public void Start()
            {
                if (this.gameObject.TryGetComponent(out tosaveitemscript tScript))
                {
                    //add a material to a material array for variety
                    List<Material> materials = new List<Material>();
                    // The seed is the save id times the world seed, or the save id squared when
                    // the world seed is 0. The same radio in the same world therefore always gets
                    // the same outcome.
                    System.Random rnd = new System.Random(tScript.idInSave * (mainscript.M.seed != 0 ? mainscript.M.seed : tScript.idInSave));
                    foreach (MeshRenderer m in itemdatabase.d.gradio01.transform.GetChild(6).GetChild(3).GetComponents<MeshRenderer>())
                    {
                        if (m.material.name.Contains("metal"))
                            materials.Add(m.material);
                    }
                    materials.Add(this.gameObject.transform.GetChild(6).GetChild(5).GetComponent<MeshRenderer>().material);
                    // This draw advances rnd before randomCh is taken, so moving or removing it
                    // changes which radios are picked.
                    Material cell = new Material(materials[rnd.Next(materials.Count)]);
                    // Next(0, 5) yields 0 to 4, and only 1 goes on to convert the radio. That
                    // gives about a one-in-five chance per radio.
                    randomCh = rnd.Next(0, 5);
                    if (randomCh != 1)
                        return;

                    //change the object
                    sp_model = Instantiate<GameObject>(sp_prefab);
                    Transform sp_model_t = sp_model.gameObject.transform;

                    //set parent
                    sp_model_t.SetParent(this.transform, false);

                    //transform of the speedometer
                    sp_model_t.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                    // The later localEulerAngles assignment overwrites this rotation, so the model
                    // ends up aligned with the radio.
                    sp_model_t.rotation = new Quaternion(0, 0, -90, 90);
                    sp_model_t.localPosition = Vector3.zero;
                    sp_model_t.localEulerAngles = Vector3.zero;

                    // Gives child 2 of the model the material taken from a car door part in the
                    // item database.
                    sp_model_t.GetChild(2).gameObject.GetComponent<MeshRenderer>().material = itemdatabase.d.gcar02fldoor.transform.GetChild(0).GetChild(9).GetChild(1).GetChild(1).gameObject.GetComponent<MeshRenderer>().material;

                    //transform of the TMP
                    sp_model_t.GetChild(5).GetChild(1).transform.localPosition = new Vector3(-0.762f, -0.669f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(0).transform.localPosition = new Vector3(-0.762f, -0.29f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(2).transform.localPosition = new Vector3(-0.838f, -0.95f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(3).transform.localPosition = new Vector3(-0.232f, -0.954f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(4).transform.localPosition = new Vector3(-1.573f, -0.954f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(5).transform.localPosition = new Vector3(-1.03f, -0.954f, -0.054f);
                    sp_model_t.GetChild(5).GetChild(7).transform.localPosition = new Vector3(-1.789f, -0.244f, -0.054f);
                    // The whole readout group starts hidden, and Update shows it only while the
                    // car's ignition is on.
                    this.sp_model.transform.GetChild(5).gameObject.SetActive(false);
                    sp_model_t.GetChild(0).gameObject.AddComponent<layerScript>();

                    // Hides the radio's own first eight children so that only the dashboard model
                    // is visible.
                    for (int i = 0; i < 8; i++)
                    {
                        this.gameObject.transform.GetChild(i).gameObject.SetActive(false);
                    }
                }

                // Points every TextMeshPro canvas at the player camera.
                foreach (var tmp in sp_model.GetComponentsInChildren<TextMeshPro>()){
                    tmp.canvas.worldCamera = mainscript.M.player.Cam;
                }
            }

            public void showFuel()
            {
                // Rounds the amount to one decimal place, so 12.46 shows as 12.5.
                decimal nFuel = Math.Round((decimal)this.car.Tank.F.GetAmount(), 1);
                sp_model.transform.GetChild(5).GetChild(2).GetComponent<TextMeshProUGUI>().text = "f";
                sp_model.transform.GetChild(5).GetChild(3).GetComponent<TextMeshProUGUI>().text = nFuel.ToString();
            }

            public void showOil()
            {
                decimal nOil = Math.Round((decimal)car.Engine.T.F.GetAmount(), 1);
                sp_model.transform.GetChild(5).GetChild(2).GetComponent<TextMeshProUGUI>().text = "o";
                sp_model.transform.GetChild(5).GetChild(3).GetComponent<TextMeshProUGUI>().text = nOil.ToString();
            }

            public void showWater()
            {
                decimal nCoolant = Math.Round((decimal)car.coolant.coolant.F.GetAmount(), 1);
                sp_model.transform.GetChild(5).GetChild(2).GetComponent<TextMeshProUGUI>().text = "w";
                sp_model.transform.GetChild(5).GetChild(3).GetComponent<TextMeshProUGUI>().text = nCoolant.ToString();
            }

            /// <summary>
            /// Runs every frame. It first binds the component to a car and then refreshes the
            /// display, and any exception leaves the display as it was for that frame.
            /// </summary>
            public void Update()
            {
                if (sp_model == null)
                    return;

                //def
                Transform sp_model_t = sp_model.gameObject.transform;
                var layerS = sp_model_t.GetChild(0).gameObject.GetComponent<layerScript>();
                // Hands the radio's pickupable to the layerScript on model child 0 again on every
                // frame.
                layerS.p = this.gameObject.GetComponent<pickupable>();

                try
                {
                    // The car is taken from the root of the hierarchy, so the radio only counts as
                    // installed when a carscript sits at that root.
                    if (this.transform.root != this.transform && this.transform.root.TryGetComponent(out carscript cScript))
                    {
                        car = cScript;
                    }

                    // Clears the car once the radio's root no longer matches it, for example after
                    // the radio has been taken out.
                    if (car != null && this.transform.root != car.transform.root)
                    {
                        car = null;
                    }

                    //check if car active
                    if (car == null)
                    {
                        sp_model.transform.GetChild(5).gameObject.SetActive(false);
                    }

                    if (car != null)
                    {

                        if (car.ignition)
                        {
                            //TMP write data

                            //enable stuff
                            sp_model.transform.GetChild(5).gameObject.SetActive(true);

                            //set stuff
                            sp_model.transform.GetChild(5).GetChild(0).GetComponent<TextMeshProUGUI>().text = ((int)car.speed).ToString();
                            sp_model.transform.GetChild(5).GetChild(1).GetComponent<TextMeshProUGUI>().text = ((int)car.Engine.rpm).ToString();
                            // Fuel shows for frames 0 to 299, oil for 301 to 599 and coolant for
                            // 601 to 899. At 60 frames per second each reading stays up for about
                            // five seconds.
                            timer++;
                            try
                            {
                                if (timer < 300)
                                {
                                    showFuel();
                                }

                                if (timer > 300 & timer < 600)
                                {
                                    if (car.Engine.T != null)
                                    {
                                        showOil();
                                    }
                                    if (car.Engine.T == null)
                                    {
                                        // With no oil tank on the engine, the counter jumps
                                        // straight to the coolant part of the cycle.
                                        timer = 600;
                                    }
                                }

                                if (timer > 600 & timer < 900)
                                {
                                    if (car.coolant.coolant != null)
                                    {
                                        showWater();
                                    }
                                    if (car.coolant.coolant == null)
                                    {
                                        timer = 0;
                                    }
                                }

                                if (timer > 900)
                                {
                                    timer = 0;
                                }
                            }
                            catch { }

                            // decimal Math.Round rounds to even by default, so a distance of
                            // 12.345 shows as 12.34KM.
                            decimal distance = Math.Round((decimal)car.distance, 2);
                            sp_model.transform.GetChild(5).GetChild(4).GetComponent<TextMeshProUGUI>().text = $"{distance}KM";

                            //actual main display

                            //display time
                            try
                            {


                                // Turns the position of napszak.t within day plus night length
                                // into hours. Three quarters of the way through gives 18.0, which
                                // is 18 hours and 0 minutes.
                                var hours = Mathf.InverseLerp(0, mainscript.M.napszak.dt + mainscript.M.napszak.nt, mainscript.M.napszak.t) * 24;
                                var hour = Mathf.FloorToInt(hours);
                                var minute = Mathf.FloorToInt((hours % 1f) * 60f);

                                // When the current culture's short time pattern contains "h",
                                // a 12-hour clock, hours above 12 have 12 taken off.
                                if (CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("h") && hour > 12)
                                {
                                    hour -= 12;
                                }
                                // The separator is a colon on even minutes and a space on odd
                                // ones, so it blinks once per game minute. For 9 hours and 7
                                // minutes it shows "09 07".
                                var time = hour.ToString("00")+(minute%2==0?":":" ")+minute.ToString("00");
                                sp_model.transform.GetChild(5).GetChild(5).GetComponent<TextMeshProUGUI>().text = time;
                            }
                            catch { }

                            try
                            {
                                // The gear is read from the car found above.
                                rawgear = car.gear;
                                gear = (rawgear >= 1) ? rawgear.ToString() : ((rawgear == 0) ? "N" : "R");
                                sp_model.transform.GetChild(5).GetChild(7).GetComponent<TextMeshProUGUI>().text = gear;
                            }
                            catch { }

                            // The bar splits maxOptimalTemp2 into 31 equal chunks and counts the
                            // whole chunks that lie below the current temperature.
                            float maxOptimal = car.Engine.maxOptimalTemp2;
                            float temp = car.Engine.temp;
                            float chunk = maxOptimal/31;
                            string tempS = "";
                            // With maxOptimalTemp2 of 93 each chunk is 3, and a temperature of 10
                            // passes 3, 6 and 9. That sets cellDisplayed to 3 and draws "|||".
                            cellDisplayed = 0;
                            for (int i = 1; i * chunk < temp; i++)
                            {
                                cellDisplayed = i;
                            }
                            for (int i = 0; i < cellDisplayed; i++)
                            {
                                tempS += "|";
                            }
                            sp_model.transform.GetChild(5).GetChild(6).GetComponent<TextMeshProUGUI>().text = tempS;

                            if (car.ledHeadlight == true)
                            {
                                (sp_model.transform.GetChild(3).GetChild(0).GetComponent<MeshRenderer>()).material.color = new Color(0,0,5);
                            }
                            // This check comes after the first headlight check, so when both
                            // headlight flags are set the second colour wins.
                            if (car.ledHeadlight2 == true)
                            {
                                (sp_model.transform.GetChild(3).GetChild(0).GetComponent<MeshRenderer>()).material.color = new Color(0, 5, 5);
                            }
                            // Turns the headlight light off only when neither headlight flag is
                            // set.
                            if (car.ledHeadlight == false && car.ledHeadlight2 == false)
                            {
                                (sp_model.transform.GetChild(3).GetChild(0).GetComponent<MeshRenderer>()).material.color = new Color(0, 0, 0);
                            }
                            if (car.ledBattery == true)
                            {
                                (sp_model.transform.GetChild(3).GetChild(8).GetComponent<MeshRenderer>()).material.color = new Color(5, 0, 0);
                            }
                            if (car.ledBattery == false)
                            {
                                (sp_model.transform.GetChild(3).GetChild(8).GetComponent<MeshRenderer>()).material.color = new Color(0, 0, 0);
                            }


                        }

                        try
                        {
                            // Hides the readouts when the engine's own ignition is off, even
                            // though the car's ignition flag was used above.
                            if (car.Engine.ignition != true)
                            {
                                sp_model.transform.GetChild(5).gameObject.SetActive(false);
                            }
                        }
                        catch { }

                        // This check has its own try block, so a failure in the ignition check
                        // above does not stop it from running.
                        try
                        {
                            if (car.Engine == null)
                            {
                                sp_model.transform.GetChild(5).gameObject.SetActive(false);
                            }
                        }
                        catch { }
                    }
                }
                catch
                {

                }
            }
        }
    }
}
