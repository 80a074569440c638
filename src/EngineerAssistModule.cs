/*
 * Shows a flight window of the active vessel's orbit and altitude figures and can hold the main
 * throttle at full until a chosen universal time. The static lock class is shared by every module
 * instance: Toggle_Engineer_Assist records which part owns the window and flips visibility, and
 * each instance's OnUpdate drops its own Has_Lock once another part owns it. OnUpdate refreshes
 * the display strings, OnGUI draws them through Draw, and the Auto Burn button hooks Auto_Burn
 * into the vessel's fly-by-wire input until the end time passes or the button is pressed again.
 */
using System;
using System.Globalization;
using UnityEngine;


namespace SyveTec
{
    /// <summary>
    /// Static state shared by all Engineer_Assist_Module instances, so at most one part's window is
    /// shown at a time.
    /// </summary>
    public static class Engineer_Assist_Lock
    {
        /// <summary>
        /// Instance ID of the part that last toggled the window; 0 until any part does.
        /// </summary>
        public static int Locked = 0;
        public static bool GUI_Active = false;
        /// <summary>
        /// Kept here rather than per module so the typed burn length survives switching which part
        /// owns the window.
        /// </summary>
        public static string Auto_Burn_Input = "5.00";
    }

    public class Engineer_Assist_Module : PartModule
    {
        string Apoapsis;
        string Periapsis;
        string Latitude;
        string Radar_Altitude;
        string Inclination;
        string Period;
        TimeSpan Period_Converter;
        /// <summary>
        /// True only for the instance that last toggled; OnUpdate clears it as soon as Locked names
        /// a different part.
        /// </summary>
        bool Has_Lock = false;

        // Auto Burn
        bool AutoBurn_Enabled = false;
        double AutoBurn_Time = 0.0; //end Time of the burn


        // UI
        public Rect Window_Position = new Rect();

        public Engineer_Assist_Module() { }

        /// <summary>
        /// Resets the display strings to "N/A" until the first OnUpdate with the lock fills them,
        /// and places the window at 500,500 with size 180 by 180.
        /// </summary>
        public void Init()
        {
            Has_Lock = false;
            Apoapsis = "N/A";
            Periapsis = "N/A";
            Latitude = "N/A";
            Radar_Altitude = "N/A";
            Inclination = "N/A";
            Period = "N/A";

            Window_Position.Set(500, 500, 180, 180);
        }

        public override void OnStart(PartModule.StartState state)
        {
            Init();
            base.OnStart(state);
        }

        void OnGUI()
        {
            // The same three checks appear in OnUpdate and Draw, so nothing is computed or drawn
            // for a module that lost the lock or sits on an inactive vessel.
            if ((Has_Lock) && (Engineer_Assist_Lock.GUI_Active) && (this.vessel == FlightGlobals.ActiveVessel))
            {
                // The fixed window ID 538 is shared by all instances, which the single-owner lock
                // makes workable.
                this.Window_Position = GUILayout.Window(538, this.Window_Position, Draw, "Engineer Assist Mk-1", HighLogic.Skin.window);
            }
        }

        /// <summary>
        /// Picks the unit by strict greater-than thresholds: 1500 becomes "1.500Km", while exactly
        /// 1000 stays "1000.000m"; negative values such as an orbit below the surface show "N/A".
        /// </summary>
        string Humanize_Value(Double Value)
        {
            string Output = "";

            if (Value < 0)
            {
                // Nothing
                Output = "N/A";
            }
            else if (Value > 1000000000)
            {
                Value = Value / 1000000000;
                Output = Value.ToString("F3") + "Gm";
            }
            else if (Value > 1000000)
            {
                Value = Value / 1000000;
                Output = Value.ToString("F3") + "Mm";
            }
            else if (Value > 1000)
            {
                Value = Value / 1000;
                Output = Value.ToString("F3") + "Km";
            }
            else
            {
                Output = Value.ToString("F3") + "m";
            }

            return Output;
        }

        public override void OnUpdate()
        {
            if ((Has_Lock) && (Engineer_Assist_Lock.GUI_Active) && (this.vessel == FlightGlobals.ActiveVessel))
            {
                Apoapsis = Humanize_Value(this.vessel.GetCurrentOrbit().ApA);
                Periapsis = Humanize_Value(this.vessel.GetCurrentOrbit().PeA);

                Radar_Altitude = Humanize_Value(this.vessel.GetHeightFromTerrain());

                Inclination = this.vessel.GetCurrentOrbit().inclination.ToString("F3") + " Degrees";

                // The cast drops fractional seconds before formatting, so a period of 3725.8 s
                // becomes 3725 s and shows as "01:02:05".
                Period_Converter = TimeSpan.FromSeconds((int)(this.vessel.GetCurrentOrbit().period));
                Period = Period_Converter.ToString();

                // Latitude is shown only on a closed orbit (eccentricity below 1); escape
                // trajectories show "N/A".
                if (this.vessel.GetCurrentOrbit().eccentricity < 1.0f)
                {
                    Latitude = this.vessel.latitude.ToString("F3");
                }
                else
                {
                    Latitude = "N/A";
                }
            }

            // Once another part takes Engineer_Assist_Lock.Locked, this instance stops refreshing
            // and drawing until it is toggled again.
            if ((Has_Lock == false) || (Engineer_Assist_Lock.Locked != this.part.GetInstanceID()))
            {
                Has_Lock = false;
            }

            base.OnUpdate();
        }

        // Autburn stuff
        public void Auto_Burn(FlightCtrlState st)
        {
            // Called on every fly-by-wire input while hooked: the throttle stays at 1 while the
            // current universal time is before AutoBurn_Time, and the first call at or after it
            // cuts the throttle and unhooks itself.
            if (AutoBurn_Enabled)
            {
                if (AutoBurn_Time > Planetarium.GetUniversalTime())
                {
                    st.mainThrottle = 1.0f;
                }
                else
                {
                    st.mainThrottle = 0.0f;
                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method, matching the one added in AutoBurn_Engage.
                    vessel.OnFlyByWire -= new FlightInputCallback(Auto_Burn);
                    AutoBurn_Enabled = false;
                }
            }
            else
            {
                // Reached after the button cleared AutoBurn_Enabled mid-burn: the throttle is cut
                // once and the handler unhooks.
                st.mainThrottle = 0.0f;
                vessel.OnFlyByWire -= new FlightInputCallback(Auto_Burn);
            }
        }

        /// <summary>
        /// Takes an absolute universal time, not a duration; while a burn is already enabled the
        /// call does nothing, so the handler is never hooked twice.
        /// </summary>
        public void AutoBurn_Engage(double seconds)
        {
            if (AutoBurn_Enabled == false)
            {
                AutoBurn_Time = seconds;
                AutoBurn_Enabled = true;
                vessel.OnFlyByWire += new FlightInputCallback(Auto_Burn);
            }
        }

        public void Draw(int windowID)
        {
            // Three side-by-side columns of seven rows each: names plus the burn input, colons,
            // then values plus the Auto Burn button, so row positions must stay in step across all
            // three.
            if ((Has_Lock) && (Engineer_Assist_Lock.GUI_Active) && (this.vessel == FlightGlobals.ActiveVessel))
            {
                // Start the horizontal container
                GUILayout.BeginHorizontal(GUILayout.Width(180));

                // Create the labels -->
                GUILayout.BeginVertical(GUILayout.Height(150));

                // Create the first row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Apoapsis");
                GUILayout.EndHorizontal();

                // Create the second row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Periapsis");
                GUILayout.EndHorizontal();

                // Create the third row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Altitude");
                GUILayout.EndHorizontal();

                // Create the fourth row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Inclination");
                GUILayout.EndHorizontal();

                // Create the fifth row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Period");
                GUILayout.EndHorizontal();

                // Create the sixth row
                GUILayout.BeginHorizontal(GUILayout.Width(65));
                GUILayout.Label(" Latitude");
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal(GUILayout.Width(65));
                // The text field writes straight back to the shared input, so every instance sees
                // the latest text.
                Engineer_Assist_Lock.Auto_Burn_Input = GUILayout.TextField(Engineer_Assist_Lock.Auto_Burn_Input, GUILayout.MinWidth(65));
                GUILayout.EndHorizontal();
                // <-- Finish creating the labels

                GUILayout.EndVertical();

                // Create the dividing 'colons'
                GUILayout.BeginVertical(GUILayout.Height(150));

                // Create the first row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the second row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the third row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the fourth row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the fifth row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the sixth row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                // Create the seventh row
                GUILayout.BeginHorizontal(GUILayout.Width(20));
                GUILayout.Label(":");
                GUILayout.EndHorizontal();

                GUILayout.EndVertical();

                // Create the the variables
                GUILayout.BeginVertical(GUILayout.Height(150));

                // Create the first row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Apoapsis);
                GUILayout.EndHorizontal();

                // Create the second row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Periapsis);
                GUILayout.EndHorizontal();

                // Create the third row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Radar_Altitude);
                GUILayout.EndHorizontal();

                // Create the fourth row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Inclination);
                GUILayout.EndHorizontal();

                // Create the fifth row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Period);
                GUILayout.EndHorizontal();

                // Create the sixth row
                GUILayout.BeginHorizontal(GUILayout.Width(90));
                GUILayout.Label(Latitude);
                GUILayout.EndHorizontal();

                GUILayout.BeginHorizontal(GUILayout.Width(90));

                if (GUILayout.Button("Auto Burn", GUILayout.Width(90.0f)))
                {
                    int Whole_Burn_Seconds = 0;
                    float Burn_Seconds = 0;
                    // A second press only clears the flag; the throttle cut and unhooking happen
                    // in Auto_Burn on its next call.
                    if (AutoBurn_Enabled)
                    {
                        AutoBurn_Enabled = false;
                    }
                    else
                    {
                        // The input is seconds from now: "5.00" pressed at UT 1000 ends the burn
                        // at UT 1005. The dot is the decimal point in every locale. Text that
                        // fails to parse starts nothing.
                        if (float.TryParse(Engineer_Assist_Lock.Auto_Burn_Input, NumberStyles.Float, CultureInfo.InvariantCulture, out Burn_Seconds))
                        {

                            AutoBurn_Engage(Burn_Seconds + Planetarium.GetUniversalTime());
                        }
                        else if (int.TryParse(Engineer_Assist_Lock.Auto_Burn_Input, out Whole_Burn_Seconds))
                        {

                            // Reached only when the invariant float parse fails; the integer is
                            // parsed with the current culture's rules.
                            AutoBurn_Engage(Whole_Burn_Seconds + Planetarium.GetUniversalTime());
                        }
                    }
                }


                GUILayout.EndHorizontal();

                GUILayout.EndVertical();

                GUILayout.EndHorizontal();

                GUI.DragWindow();
            }
        }

        [KSPEvent(guiName = "Toggle Engineer-Assist", guiActive = true, active = true)]
        public void Toggle_Engineer_Assist()
        {
            // Whichever part toggles takes the lock, even if another part currently holds it.
            Engineer_Assist_Lock.Locked = this.part.GetInstanceID();
            // GUI_Active is shared, so toggling part B while part A's window is open hides it:
            // Locked becomes B and GUI_Active becomes false.
            Engineer_Assist_Lock.GUI_Active = !Engineer_Assist_Lock.GUI_Active;
            Has_Lock = true;
        }

        [KSPAction("Toggle Engineer-Assist")]
        public void action_group_option1(KSPActionParam kap)
        {
            Toggle_Engineer_Assist();
        }
    }
}
