/*
 * Tests the resource jettison module on a part with the four resources full and the jettison clip
 * in its model. The tests cover a manual jettison, jettisoning an empty part, the auto toggle's
 * capacities and clip park, the rate cycle, and dumping on each update in auto mode. Results are
 * read from resource amounts and capacities, the effects fired, the clip's state and the summed
 * rigidbody force.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace SyveTec
{
    public class Resource_Jettison_Tests
    {
        /// <summary>
        /// A new part for each test, since xUnit builds a new class instance per test, so each test
        /// starts full at 15, 15, 150, 15.
        /// </summary>
        Part Pod = Example.Make_Part(new Vessel());
        Resource_Jettison_Module Jettison;

        public Resource_Jettison_Tests()
        {
            this.Jettison = new Resource_Jettison_Module { part = this.Pod };
            this.Jettison.OnStart(PartModule.StartState.Flying);
        }

        double[] Capacities()
        {
            return Example.Resource_Names.Select(name => this.Pod.Resources.Get(name).maxAmount).ToArray();
        }

        AnimationState Clip()
        {
            return this.Pod.FindModelAnimator(Example.Jettison_Clip)[Example.Jettison_Clip];
        }

        [Fact]
        public void Jettison_Empties_The_Part_And_Pushes_It_On_The_Next_Update()
        {
            // The first action group acts as the jettison.
            this.Jettison.action_group_option1(new KSPActionParam());
            Assert.All(Example.Resource_Names, name => Assert.Equal(0, this.Pod.Resources.Get(name).amount));
            Assert.Equal(new[] { "jettison_audio", "jettison_particle" }, this.Pod.Effects_Fired);
            Assert.True(Clip().enabled);
            Assert.Equal(0f, Clip().time);
            Assert.Equal(1f, Clip().speed);
            Assert.Equal(WrapMode.ClampForever, Clip().wrapMode);
            // No force is added at jettison time itself.
            Assert.Equal(0f, this.Pod.Rigidbody.Total_Force.y);

            this.Jettison.OnUpdate();
            // The push comes on the next update: -360 on Y, compared to two decimal places.
            Assert.Equal(-360f, this.Pod.Rigidbody.Total_Force.y, 2);
        }

        [Fact]
        public void Jettison_Of_An_Empty_Part_Fires_And_Pushes_Nothing()
        {
            foreach (string name in Example.Resource_Names)
            {
                this.Pod.Resources.Get(name).amount = 0;
            }
            this.Jettison.Jettison_Resources();
            this.Jettison.OnUpdate();
            // An empty part fires no effect, leaves the clip disabled and is not pushed.
            Assert.Empty(this.Pod.Effects_Fired);
            Assert.False(Clip().enabled);
            Assert.Equal(0f, this.Pod.Rigidbody.Total_Force.y);
        }

        [Fact]
        public void Auto_Jettison_Toggle_Sets_The_Capacities_And_Parks_The_Clip()
        {
            // The second action group toggles auto mode: capacities rise to 25, 25, 250, 25 and
            // the clip parks at 0.4. Toggling again restores 15, 15, 150, 15 and clip time 0.
            this.Jettison.action_group_option2(new KSPActionParam());
            Assert.Equal(new double[] { 25, 25, 250, 25 }, Capacities());
            Assert.Equal(0.4f, Clip().time);

            this.Jettison.Auto_Jettison_Toggle();
            Assert.Equal(new double[] { 15, 15, 150, 15 }, Capacities());
            Assert.Equal(0f, Clip().time);
        }

        [Fact]
        public void Rate_Cycles_In_Auto_Mode()
        {
            this.Jettison.Auto_Jettison_Toggle();
            // The third action group cycles the rate like Cycle_Auto_Jettison_Rate. XenonGas goes
            // 250 to 750 to 2000 and back to 250.
            this.Jettison.action_group_option3(new KSPActionParam());
            Assert.Equal(new double[] { 75, 75, 750, 75 }, Capacities());
            this.Jettison.Cycle_Auto_Jettison_Rate();
            Assert.Equal(new double[] { 200, 200, 2000, 200 }, Capacities());
            this.Jettison.Cycle_Auto_Jettison_Rate();
            Assert.Equal(new double[] { 25, 25, 250, 25 }, Capacities());
        }

        [Fact]
        public void Rate_Cycle_Does_Nothing_Outside_Auto_Mode()
        {
            // Outside auto mode a cycle leaves the capacities at their starting values.
            this.Jettison.Cycle_Auto_Jettison_Rate();
            Assert.Equal(new double[] { 15, 15, 150, 15 }, Capacities());
        }

        [Fact]
        public void Auto_Mode_Dumps_Every_Update()
        {
            this.Jettison.Auto_Jettison_Toggle();
            // Each update dumps a refilled part, so all 18 fire a particle effect. Only two of
            // them fire audio.
            for (int update = 0; update < 18; update++)
            {
                Example.Refill(this.Pod);
                this.Jettison.OnUpdate();
            }
            Assert.All(Example.Resource_Names, name => Assert.Equal(0, this.Pod.Resources.Get(name).amount));
            Assert.Equal(18, this.Pod.Effects_Fired.Count(effect => effect == "jettison_particle"));
            Assert.Equal(2, this.Pod.Effects_Fired.Count(effect => effect == "jettison_audio"));
            // The clip is parked at 0.2 with speed 0, and the force is -600 per update, compared
            // to one decimal place.
            Assert.Equal(0.2f, Clip().time);
            Assert.Equal(0f, Clip().speed);
            Assert.Equal(-600f * 18, this.Pod.Rigidbody.Total_Force.y, 1);
        }
    }
}
