/*
 * Drives the three part modules in a console run, playing the game's part. It builds parts and a
 * vessel, sets the static game state the modules read (editor symmetry and selected part, active
 * vessel, universal time), and calls their start, update, GUI and action methods in the order the
 * game would. It then prints the resulting rotations, readouts, throttles, resource amounts,
 * effects, clip state and forces. Main runs the editor scene, then the flight scene. The public
 * helpers are also used by the tests, and they share static host fields such as GUILayout's labels
 * and Planetarium's clock.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyveTec
{
    /// <summary>
    /// Plays the game's part: makes the parts and the vessel, adds the real modules, calls them as
    /// the game would and prints what each job gives.
    /// </summary>
    public static class Example
    {
        /// <summary>
        /// Used both to add the clip in Make_Part and to look it up in Clip_Text. FindModelAnimator
        /// matches by clip name, so with a different name it returns null and Clip_Text throws a
        /// NullReferenceException.
        /// </summary>
        public const string Jettison_Clip = "Air_Lock_Mobile_Cover|Jettison_Anim";
        /// <summary>
        /// Sets the order in which amounts are printed and in which the tests list capacities, e.g.
        /// { 15, 15, 150, 15 }. Every name must have been added by Make_Part, since Get returns
        /// null for any other name and the loops below would then throw.
        /// </summary>
        public static readonly string[] Resource_Names = { "LiquidFuel", "Oxidizer", "XenonGas", "MonoPropellant" };

        // A part of the vessel with the four resources full and the jettison clip in its model
        public static Part Make_Part(Vessel ship)
        {
            // The vessel must be set, because PartModule.vessel reads it through part.vessel.
            Part part = new Part { vessel = ship };
            part.Resources.Add("LiquidFuel", 15, 15);
            part.Resources.Add("Oxidizer", 15, 15);
            part.Resources.Add("XenonGas", 150, 150);
            part.Resources.Add("MonoPropellant", 15, 15);
            part.Model_Animations.Add(new Animation(Jettison_Clip));
            return part;
        }

        // One GUI pass on the module; gives the labels drawn
        public static List<string> GUI_Pass(PartModule module)
        {
            // Labels_Drawn is static and keeps growing across passes, so it is cleared first to
            // keep the result to this one pass.
            GUILayout.Labels_Drawn.Clear();
            // The method is found by reflection, non-public ones included. A module with no OnGUI
            // draws nothing and gives an empty list.
            module.SendMessage("OnGUI");
            // A copy, so the next pass's Clear does not empty a list already handed out.
            return new List<string>(GUILayout.Labels_Drawn);
        }

        // One control frame at the given time; gives the throttle the vessel's fly-by-wire set
        public static float Control_Frame(Vessel ship, double time)
        {
            // The clock is set before the handler runs, so a fly-by-wire handler that reads
            // GetUniversalTime sees this frame's time.
            Planetarium.Universal_Time = time;
            // A fresh state each frame starts with mainThrottle at 0, so the result is 0 unless a
            // handler raises it.
            FlightCtrlState state = new FlightCtrlState();
            // With no handler installed (before a burn, or after one ended and unhooked itself)
            // the frame gives 0.
            if (ship.OnFlyByWire != null)
            {
                ship.OnFlyByWire(state);
            }
            return state.mainThrottle;
        }

        // Fills each resource up to its capacity, as the game's fuel flow does between updates
        public static void Refill(Part part)
        {
            foreach (string name in Resource_Names)
            {
                // Uses the current maxAmount, which the jettison module changes in auto mode.
                // After the auto toggle, for example, LiquidFuel refills to 25, not 15.
                part.Resources.Get(name).amount = part.Resources.Get(name).maxAmount;
            }
        }

        /// <summary>
        /// Builds text such as " LiquidFuel=15 Oxidizer=15 XenonGas=150 MonoPropellant=15", each
        /// entry led by a space. The capacity flag picks maxAmount over amount, and the doubles are
        /// formatted in the current culture.
        /// </summary>
        static string Resources_Text(Part part, bool capacity)
        {
            string text = "";
            foreach (string name in Resource_Names)
            {
                PartResource resource = part.Resources.Get(name);
                text += " " + name + "=" + (capacity ? resource.maxAmount : resource.amount);
            }
            return text;
        }

        static string Clip_Text(Part part)
        {
            AnimationState clip = part.FindModelAnimator(Jettison_Clip)[Jettison_Clip];
            return "enabled=" + clip.enabled + " time=" + clip.time + " speed=" + clip.speed + " wrapMode=" + clip.wrapMode + " blendMode=" + clip.blendMode;
        }

        /// <summary>
        /// Editor start must assign both editor callbacks on each part, since they are invoked
        /// directly below and a null delegate would throw. Each part lists the other as its
        /// counterpart, as the game does for a mirrored pair.
        /// </summary>
        static void Editor()
        {
            Console.WriteLine("== Editor: two 45 degree adapters in mirror symmetry, one held");
            EditorLogic.fetch.symmetryMethod = SymmetryMethod.Mirror;
            Part held = new Part();
            Part mirrored = new Part();
            held.Symmetry_Counterparts.Add(mirrored);
            mirrored.Symmetry_Counterparts.Add(held);
            new Adapter_45 { part = held }.OnStart(PartModule.StartState.Editor);
            new Adapter_45 { part = mirrored }.OnStart(PartModule.StartState.Editor);
            // Per the adapter tests, the selected (held) part keeps Y at 0 and only its mirrored
            // copy turns.
            EditorLogic.SelectedPart = held;

            // Expected output: held Y=0, mirrored Y=180.
            held.OnEditorAttach();
            mirrored.OnEditorAttach();
            Console.WriteLine("after attach: held Y=" + held.transform.Angles.y + ", mirrored Y=" + mirrored.transform.Angles.y);

            // Detaching and attaching both again while the held part stays selected leaves the
            // mirrored copy at 180, not 360, per the adapter tests.
            held.OnEditorDetach();
            mirrored.OnEditorDetach();
            held.OnEditorAttach();
            mirrored.OnEditorAttach();
            Console.WriteLine("picked up and attached again: held Y=" + held.transform.Angles.y + ", mirrored Y=" + mirrored.transform.Angles.y);
        }

        static void Flight()
        {
            Vessel ship = new Vessel { latitude = -0.0972, Height_From_Terrain = 78215.42 };
            ship.Current_Orbit = new Orbit { ApA = 85250.5, PeA = 78002.25, inclination = 0.125, period = 1954.8, eccentricity = 0.0011 };
            // The assist module only refreshes and draws for the active vessel, per its tests, so
            // the ship is made active before anything runs.
            FlightGlobals.ActiveVessel = ship;
            // The Auto Burn below is clicked at this time, so its end time counts from 1000.
            Planetarium.Universal_Time = 1000;

            Part pod = Make_Part(ship);
            Engineer_Assist_Module assist = new Engineer_Assist_Module { part = pod };
            Resource_Jettison_Module jettison = new Resource_Jettison_Module { part = pod };
            // Both modules are started in the flying state before any action is called.
            assist.OnStart(PartModule.StartState.Flying);
            jettison.OnStart(PartModule.StartState.Flying);

            Console.WriteLine("== Flight: Toggle Engineer-Assist, an update and a GUI pass");
            assist.Toggle_Engineer_Assist();
            // Readouts show "N/A" until an update fills them. With this orbit, Apoapsis reads
            // "85.251Km".
            assist.OnUpdate();
            List<string> labels = GUI_Pass(assist);
            // A pass draws 19 labels: six names at 0 to 5, seven colons at 6 to 12 and six values
            // at 13 to 18. Row r therefore pairs label r with label 13 + r.
            for (int row = 0; row < 6; row++)
            {
                Console.WriteLine(labels[row] + " : " + labels[13 + row]);
            }

            Console.WriteLine("== Auto Burn of 3 seconds, clicked at UT 1000");
            // TextField consumes Typed_Text once and Button returns true only for the matching
            // caption, so this pass starts a 3-second burn. Per the tests' pattern the throttle is
            // expected to be 1 for UT 1000 to 1002, then 0 from 1003, once the handler is removed.
            GUILayout.Typed_Text = "3";
            GUILayout.Clicked_Button = "Auto Burn";
            GUI_Pass(assist);
            for (int second = 0; second <= 4; second++)
            {
                Console.WriteLine("UT " + (1000 + second) + ": throttle " + Control_Frame(ship, 1000 + second));
            }

            Console.WriteLine("== Jettison Contents");
            // Per the jettison tests, this empties all four resources, fires jettison_audio then
            // jettison_particle, and enables the clip at time 0, speed 1, ClampForever. No force
            // is added yet.
            jettison.Jettison_Resources();
            Console.WriteLine("resources:" + Resources_Text(pod, false));
            Console.WriteLine("effects: " + string.Join(", ", pod.Effects_Fired));
            Console.WriteLine("clip: " + Clip_Text(pod));
            // The push comes on the next update: a Y force of -360 per the tests.
            jettison.OnUpdate();
            Console.WriteLine("force after the next update: " + pod.Rigidbody.Total_Force);

            Console.WriteLine("== Toggle Auto-Jettison, then Cycle Auto-Jettison Rate three times");
            // Per the tests, auto mode sets the capacities to 25, 25, 250, 25 and parks the clip
            // at time 0.4.
            jettison.Auto_Jettison_Toggle();
            Console.WriteLine("capacities:" + Resources_Text(pod, true) + "; clip: " + Clip_Text(pod));
            // Each cycle steps the capacities 25 to 75, 75 to 200 and 200 back to 25. After three
            // cycles they print as right after the toggle.
            for (int cycle = 0; cycle < 3; cycle++)
            {
                jettison.Cycle_Auto_Jettison_Rate();
                Console.WriteLine("capacities:" + Resources_Text(pod, true));
            }

            Console.WriteLine("== Auto mode: 12 updates, refilled before each");
            // Clears what the manual jettison left, so the totals below count only these 12
            // updates.
            pod.Effects_Fired.Clear();
            pod.Rigidbody.Total_Force = new Vector3();
            for (int update = 0; update < 12; update++)
            {
                // Auto mode dumps whatever the part holds on each update, and an empty part fires
                // and pushes nothing. Refilling first gives every update something to dump. At
                // these capacities the tests show -600 Y force per update, so the total here is
                // expected to be -7200.
                Refill(pod);
                jettison.OnUpdate();
            }
            Console.WriteLine("effects: " + string.Join(", ", pod.Effects_Fired));
            Console.WriteLine("resources:" + Resources_Text(pod, false) + "; clip: " + Clip_Text(pod));
            Console.WriteLine("force: " + pod.Rigidbody.Total_Force);

            // Toggling off restores the capacities to 15, 15, 150, 15 and sets the clip time to 0,
            // per the tests.
            jettison.Auto_Jettison_Toggle();
            Console.WriteLine("auto mode off, capacities:" + Resources_Text(pod, true) + "; clip: " + Clip_Text(pod));
        }

        public static void Main()
        {
            Editor();
            Flight();
        }
    }
}
