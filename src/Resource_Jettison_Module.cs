/*
 * Lets a part dump its liquid fuel, oxidizer, xenon and monopropellant and pushes the part with a
 * force scaled by the dumped mass. Calculate_Total_Resource_Mass both sums each resource's mass
 * and empties it, and OnUpdate turns any stored mass into a single push and then clears it. A
 * manual jettison plays the cover animation once; auto mode drains the tanks on every update,
 * holds the animation at a fixed pose and raises tank capacities that the rate event cycles
 * through.
 */
using UnityEngine;


namespace SyveTec
{
    public class Resource_Jettison_Module : PartModule
    {
        /// <summary>
        /// Per-unit masses used to turn resource amounts into the total that sizes the push.
        /// </summary>
        private static float Liquid_Fuel_Density = 0.005f;
        private static float Oxidizer_Density = 0.005f;
        private static float Xenon_Gas_Density = 0.001f;
        private static float Monopropellant_Density = 0.004f;

        /// <summary>
        /// Mass waiting to be turned into thrust; filled by Calculate_Total_Resource_Mass and
        /// zeroed by OnUpdate after the push.
        /// </summary>
        double Total_Resource_Mass = 0.0f;

        public Animation anim_jet;

        private bool In_Auto_Jettison_Mode = false;

        /// <summary>
        /// Counts updates so the jettison sound in auto mode starts at most once every nine updates
        /// instead of every frame.
        /// </summary>
        private int update_indexer = 0;


        public Resource_Jettison_Module() { }

        /// <summary>
        /// Sums amount times density for the four resources and drains each tank; 10 units of
        /// liquid fuel add 0.05.
        /// </summary>
        private void Calculate_Total_Resource_Mass()
        {
            Total_Resource_Mass = 0.0f;

            // Liquid Fuel
            Total_Resource_Mass += this.part.Resources.Get("LiquidFuel").amount *
                    Liquid_Fuel_Density;
            // The assignment empties the tank, and because its value is zero the running total is
            // unchanged.
            this.Total_Resource_Mass += this.part.Resources.Get("LiquidFuel").amount = 0.0f;

            // Oxidizer
            Total_Resource_Mass += this.part.Resources.Get("Oxidizer").amount *
                        Oxidizer_Density;
            this.Total_Resource_Mass += this.part.Resources.Get("Oxidizer").amount = 0.0f;

            // Xenon Gas
            Total_Resource_Mass += this.part.Resources.Get("XenonGas").amount *
                        Xenon_Gas_Density;
            this.Total_Resource_Mass += this.part.Resources.Get("XenonGas").amount = 0.0f;

            // MonoPropellant
            Total_Resource_Mass += this.part.Resources.Get("MonoPropellant").amount *
                        Monopropellant_Density;
            this.Total_Resource_Mass += this.part.Resources.Get("MonoPropellant").amount = 0.0f;
        }

        private void Init_Animation()
        {
            // The clip is indexed by the same name throughout; the ClampForever wrap mode makes it
            // hold its last pose instead of looping.
            anim_jet = this.part.FindModelAnimator("Air_Lock_Mobile_Cover|Jettison_Anim");

            // The animation shouldn't play spontaniously, set wrapmode to ClampForever
            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].wrapMode = WrapMode.ClampForever;

            // Blend starts the clip blending in from the start, and the blend mode set below lets
            // it mix with other clips on the model.
            anim_jet.Blend("Air_Lock_Mobile_Cover|Jettison_Anim");

            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].blendMode = AnimationBlendMode.Blend;
        }

        public override void OnStart(StartState state)
        {
            this.Total_Resource_Mass = 0.0f;
            In_Auto_Jettison_Mode = false;

            Init_Animation();

            base.OnStart(state);
        }

        /// <summary>
        /// Sets the cover pose on toggling: time 0.4 when auto mode turns on, 0 when it turns off;
        /// while auto mode stays on, OnUpdate overrides this with 0.2 each update.
        /// </summary>
        private void Auto_Jettison_Animation_Toggle()
        {
            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].enabled = true;

            if (In_Auto_Jettison_Mode)
            {
                anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].time = 0.4f;
            }
            else
            {
                anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].time = 0.0f;
            }
        }

        /// <summary>
        /// Plays the clip once from the start at normal speed; ClampForever then holds the final
        /// frame.
        /// </summary>
        private void Animate_Jettison()
        {
            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].enabled = true;
            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].time = 0.0f;
            anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].speed = 1.0f;
        }

        [KSPEvent(guiName = "Toggle Auto-Jettison", guiActive = true, active = true)]
        public void Auto_Jettison_Toggle()
        {
            In_Auto_Jettison_Mode = !In_Auto_Jettison_Mode;

            Auto_Jettison_Animation_Toggle();

            // Entering auto mode sets capacities to 25 (xenon 250), and leaving it sets 15 (xenon
            // 150); the rate cycle recognises only the auto-mode values.
            if (In_Auto_Jettison_Mode)
            {
                this.part.Resources.Get("LiquidFuel").maxAmount = 25.0f;
                this.part.Resources.Get("Oxidizer").maxAmount = 25.0f;
                this.part.Resources.Get("XenonGas").maxAmount = 250.0f;
                this.part.Resources.Get("MonoPropellant").maxAmount = 25.0f;
            }
            else
            {
                this.part.Resources.Get("LiquidFuel").maxAmount = 15.0f;
                this.part.Resources.Get("Oxidizer").maxAmount = 15.0f;
                this.part.Resources.Get("XenonGas").maxAmount = 150.0f;
                this.part.Resources.Get("MonoPropellant").maxAmount = 15.0f;
            }
        }

        [KSPEvent(guiName = "Cycle Auto-Jettison Rate", guiActive = true, active = true)]
        public void Cycle_Auto_Jettison_Rate()
        {
            // Steps capacity 25 to 75 to 200 and back to 25, reading liquid fuel's maxAmount as
            // the current step; any other value, or auto mode off, leaves capacities unchanged.
            if (In_Auto_Jettison_Mode)
            {
                if (this.part.Resources.Get("LiquidFuel").maxAmount == 25.0f)
                {
                    this.part.Resources.Get("LiquidFuel").maxAmount = 75.0f;
                    this.part.Resources.Get("Oxidizer").maxAmount = 75.0f;
                    this.part.Resources.Get("XenonGas").maxAmount = 750.0f;
                    this.part.Resources.Get("MonoPropellant").maxAmount = 75.0f;
                }
                else if (this.part.Resources.Get("LiquidFuel").maxAmount == 75.0f)
                {
                    this.part.Resources.Get("LiquidFuel").maxAmount = 200.0f;
                    this.part.Resources.Get("Oxidizer").maxAmount = 200.0f;
                    this.part.Resources.Get("XenonGas").maxAmount = 2000.0f;
                    this.part.Resources.Get("MonoPropellant").maxAmount = 200.0f;
                }
                else if (this.part.Resources.Get("LiquidFuel").maxAmount == 200.0f)
                {
                    this.part.Resources.Get("LiquidFuel").maxAmount = 25.0f;
                    this.part.Resources.Get("Oxidizer").maxAmount = 25.0f;
                    this.part.Resources.Get("XenonGas").maxAmount = 250.0f;
                    this.part.Resources.Get("MonoPropellant").maxAmount = 25.0f;
                }
            }

        }

        public override void OnUpdate()
        {
            update_indexer++;

            // In auto mode the tanks are drained every update, so anything flowing in is
            // jettisoned and the animation is frozen at time 0.2 with speed 0.
            if (In_Auto_Jettison_Mode)
            {
                Calculate_Total_Resource_Mass();
                anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].time = 0.2f;
                anim_jet["Air_Lock_Mobile_Cover|Jettison_Anim"].speed = 0.0f;

                if (Total_Resource_Mass > 0.0f)
                {
                    // The counter also runs outside auto mode, so the first sound after enabling
                    // may come sooner than nine updates.
                    if (update_indexer > 8)
                    {
                        this.part.Effect("jettison_audio");
                        update_indexer = 0;
                    }
                    this.part.Effect("jettison_particle");
                }
            }

            // Push the part with the jettisoned mass
            if (Total_Resource_Mass > 0.0f)
            {
                // Force is 1000 times the jettisoned mass along the part's local down axis: 0.05
                // of mass gives a push of 50.
                this.part.Rigidbody.AddRelativeForce(Vector3.down * (float)(Total_Resource_Mass) * 1000);
                // Clearing the total makes each drained batch push only once.
                Total_Resource_Mass = 0.0f;
            }

            base.OnUpdate();
        }


        [KSPAction("Jettison")]
        public void action_group_option1(KSPActionParam kap)
        {
            Jettison_Resources();
        }

        [KSPAction("Toggle Auto-Jettison")]
        public void action_group_option2(KSPActionParam kap)
        {
            Auto_Jettison_Toggle();
        }

        [KSPAction("Cycle Auto-Jettison Rate")]
        public void action_group_option3(KSPActionParam kap)
        {
            Cycle_Auto_Jettison_Rate();
        }

        [KSPEvent(guiName = "Jettison Contents", guiActive = true, active = true)]
        public void Jettison_Resources()
        {
            // Drains the tanks now; the push follows on the next OnUpdate, which consumes the
            // stored mass.
            this.Calculate_Total_Resource_Mass();

            if (Total_Resource_Mass > 0.0f)
            {
                // Start animation
                Animate_Jettison();
                this.part.Effect("jettison_audio");
                this.part.Effect("jettison_particle");
            }
        }
    }
}
