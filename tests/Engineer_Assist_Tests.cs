/*
 * Tests the Engineer-Assist module. Each test resets the shared static state (lock fields, GUI
 * inputs, active vessel, clock) and builds the module on a part of a fresh vessel. The tests check
 * the window toggle, readout formats and units, the active-vessel rule, how two parts pass the
 * lock, and the auto-burn's fly-by-wire throttle. What is drawn is read as the labels of one GUI
 * pass. The throttle is read as mainThrottle after one control frame.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;

namespace SyveTec
{
    public class Engineer_Assist_Tests
    {
        Vessel Ship = new Vessel();
        Engineer_Assist_Module Assist;

        public Engineer_Assist_Tests()
        {
            // These statics outlive each test and are shared by every module, so they are reset to
            // keep an earlier window, lock or leftover input from leaking in. "5.00" is the text
            // that TextField returns when nothing is typed, which gives the 5-second burn tested
            // below.
            Engineer_Assist_Lock.Locked = 0;
            Engineer_Assist_Lock.GUI_Active = false;
            Engineer_Assist_Lock.Auto_Burn_Input = "5.00";
            GUILayout.Typed_Text = null;
            GUILayout.Clicked_Button = null;
            FlightGlobals.ActiveVessel = this.Ship;
            Planetarium.Universal_Time = 1000;
            this.Assist = Start_Module();
        }

        /// <summary>
        /// A separate part on the same ship, so two modules can compete for the window.
        /// </summary>
        Engineer_Assist_Module Start_Module()
        {
            Engineer_Assist_Module module = new Engineer_Assist_Module { part = Example.Make_Part(this.Ship) };
            module.OnStart(PartModule.StartState.Flying);
            return module;
        }

        // The six values as drawn, after the six labels and seven colons
        List<string> Values_Drawn()
        {
            return Example.GUI_Pass(this.Assist).GetRange(13, 6);
        }

        void Open_Window()
        {
            this.Assist.Toggle_Engineer_Assist();
            this.Assist.OnUpdate();
        }

        /// <summary>
        /// Button clears Clicked_Button only when its caption matches, so a drawn click counts
        /// once. If the window is not drawn, the caption stays set.
        /// </summary>
        void Click_Auto_Burn()
        {
            GUILayout.Clicked_Button = "Auto Burn";
            Example.GUI_Pass(this.Assist);
        }

        [Fact]
        public void Toggle_Shows_And_Hides_The_Window()
        {
            this.Assist.Toggle_Engineer_Assist();
            Assert.NotEmpty(Example.GUI_Pass(this.Assist));
            // The first action group acts as the toggle and hides the window again.
            this.Assist.action_group_option1(new KSPActionParam());
            Assert.Empty(Example.GUI_Pass(this.Assist));
        }

        [Fact]
        public void Update_Fills_The_Readouts()
        {
            this.Assist.Toggle_Engineer_Assist();
            Assert.Equal(new[] { "N/A", "N/A", "N/A", "N/A", "N/A", "N/A" }, Values_Drawn());

            this.Ship.Current_Orbit = new Orbit { ApA = 85250.5, PeA = -10, inclination = 0.125, period = 3725.9, eccentricity = 0.5 };
            this.Ship.Height_From_Terrain = 500;
            this.Ship.latitude = 12.34567;
            this.Assist.OnUpdate();
            // Traced: 85250.5 m shows as 85.251Km, and a negative periapsis as N/A. 3725.9 s shows
            // as 01:02:05, dropping the fraction. Latitude 12.34567 shows as 12.346, and it is
            // still shown at eccentricity 0.5.
            Assert.Equal(new[] { "85.251Km", "N/A", "500.000m", "0.125 Degrees", "01:02:05", "12.346" }, Values_Drawn());
        }

        [Theory]
        [InlineData(1000, "1000.000m")]
        [InlineData(1500, "1.500Km")]
        [InlineData(2500000, "2.500Mm")]
        [InlineData(3500000000, "3.500Gm")]
        public void Readout_Units_Step_Above_Each_Threshold(double apoapsis, string expected)
        {
            this.Ship.Current_Orbit.ApA = apoapsis;
            Open_Window();
            Assert.Equal(expected, Values_Drawn()[0]);
        }

        [Fact]
        public void Latitude_Is_NA_On_An_Open_Orbit()
        {
            // Eccentricity 1.0 counts as an open orbit, so latitude shows N/A even though one is
            // set.
            this.Ship.Current_Orbit.eccentricity = 1.0;
            this.Ship.latitude = 12.3;
            Open_Window();
            Assert.Equal("N/A", Values_Drawn()[5]);
        }

        [Fact]
        public void Window_Draws_Six_Labelled_Rows()
        {
            Open_Window();
            List<string> labels = Example.GUI_Pass(this.Assist);
            // 19 labels is six names plus seven colons plus six values.
            Assert.Equal(19, labels.Count);
            Assert.Equal(new[] { " Apoapsis", " Periapsis", " Altitude", " Inclination", " Period", " Latitude", ":" }, labels.GetRange(0, 7));
        }

        [Fact]
        public void No_Refresh_And_No_Window_For_An_Inactive_Vessel()
        {
            this.Ship.Current_Orbit.ApA = 1500;
            FlightGlobals.ActiveVessel = new Vessel();
            Open_Window();
            // Nothing is drawn, and the update was skipped too: after the ship is made active
            // again, Apoapsis still reads N/A instead of 1.500Km.
            Assert.Empty(Example.GUI_Pass(this.Assist));

            FlightGlobals.ActiveVessel = this.Ship;
            Assert.Equal("N/A", Values_Drawn()[0]);
        }

        [Fact]
        public void Second_Part_Toggle_Hides_The_Window_And_Takes_The_Lock()
        {
            Open_Window();
            Engineer_Assist_Module other = Start_Module();
            other.Toggle_Engineer_Assist();
            // Toggling from a second part hides the first window and shows neither.
            Assert.Empty(Example.GUI_Pass(this.Assist));
            Assert.Empty(Example.GUI_Pass(other));

            // A second toggle shows the other part's window. The first stays hidden even after its
            // own update.
            other.Toggle_Engineer_Assist();
            this.Assist.OnUpdate();
            Assert.Empty(Example.GUI_Pass(this.Assist));
            Assert.NotEmpty(Example.GUI_Pass(other));
        }

        // A long save's universal time, and a locale with a comma as decimal separator
        [Theory]
        [InlineData(1000, "")]
        [InlineData(50000000, "")]
        [InlineData(1000, "de-DE")]
        public void Auto_Burn_Holds_Full_Throttle_Until_The_End_Time(double start, string culture)
        {
            // An empty name gives the invariant culture. Under de-DE, "5.00" would read the dot as
            // a group separator, so a 5-second end time shows the input is parsed
            // culture-independently. At UT 50000000 a float steps by 4, so start + 4.5 and start +
            // 5 could only be told apart in double.
            CultureInfo.CurrentCulture = new CultureInfo(culture);
            Planetarium.Universal_Time = start;
            Open_Window();
            Click_Auto_Burn();
            Assert.Equal(1f, Example.Control_Frame(this.Ship, start + 4.5));
            Assert.Equal(0f, Example.Control_Frame(this.Ship, start + 5));
            // Once the end time is reached the handler unhooks itself.
            Assert.Null(this.Ship.OnFlyByWire);
        }

        [Fact]
        public void Second_Click_Cancels_The_Burn()
        {
            Open_Window();
            Click_Auto_Burn();
            Assert.Equal(1f, Example.Control_Frame(this.Ship, 1001));
            Click_Auto_Burn();
            // The second click at UT 1001 stops the burn: 0 at 1002 and no handler left.
            Assert.Equal(0f, Example.Control_Frame(this.Ship, 1002));
            Assert.Null(this.Ship.OnFlyByWire);
        }

        [Fact]
        public void Input_That_Does_Not_Parse_Starts_Nothing()
        {
            Open_Window();
            GUILayout.Typed_Text = "soon";
            Click_Auto_Burn();
            // Text that does not parse as a number installs no handler.
            Assert.Null(this.Ship.OnFlyByWire);
        }
    }
}
