// A plain stand-in for the game's API: only the members the part modules call, plus the few fields
// the host side (the example, the tests) sets or reads to drive them. No game runs here.
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback();

public delegate void FlightInputCallback(FlightCtrlState st);

public class KSPField : System.Attribute
{
    public bool isPersistant;
}

public class KSPEvent : System.Attribute
{
    public string guiName;
    public bool guiActive;
    public bool active;
}

public class KSPAction : System.Attribute
{
    public string guiName;

    public KSPAction(string guiName)
    {
        this.guiName = guiName;
    }
}

public class KSPActionParam
{
}

public class PartModule : MonoBehaviour
{
    public enum StartState
    {
        None,
        Editor,
        PreLaunch,
        Landed,
        Flying,
        Orbital
    }

    public Part part;

    public Vessel vessel
    {
        get { return this.part.vessel; }
    }

    public virtual void OnStart(StartState state)
    {
    }

    public virtual void OnUpdate()
    {
    }
}

public class Part : MonoBehaviour
{
    public Vessel vessel;
    public Rigidbody Rigidbody { get; } = new Rigidbody();
    public PartResourceList Resources = new PartResourceList();
    public Callback OnEditorAttach;
    public Callback OnEditorDetach;

    // Host side: the model's animations, the parts in symmetry with this one, every effect fired
    public List<Animation> Model_Animations = new List<Animation>();
    public List<Part> Symmetry_Counterparts = new List<Part>();
    public List<string> Effects_Fired = new List<string>();

    public Animation FindModelAnimator(string clipName)
    {
        return this.Model_Animations.Find(animation => animation[clipName] != null);
    }

    public void Effect(string effectName)
    {
        this.Effects_Fired.Add(effectName);
    }

    public Part getSymmetryCounterPart(int index)
    {
        return this.Symmetry_Counterparts[index];
    }
}

public class PartResource
{
    public string resourceName;
    public double amount;
    public double maxAmount;
}

public class PartResourceList
{
    private readonly List<PartResource> Resources = new List<PartResource>();

    // Host side: the part carries this resource
    public void Add(string name, double amount, double maxAmount)
    {
        this.Resources.Add(new PartResource { resourceName = name, amount = amount, maxAmount = maxAmount });
    }

    public PartResource Get(string name)
    {
        return this.Resources.Find(resource => resource.resourceName == name);
    }
}

public class Orbit
{
    public double ApA;
    public double PeA;
    public double inclination;
    public double period;
    public double eccentricity;
}

public class FlightCtrlState
{
    public float mainThrottle;
}

public class Vessel
{
    public double latitude;
    public FlightInputCallback OnFlyByWire;

    // Host side: where the vessel is
    public Orbit Current_Orbit = new Orbit();
    public double Height_From_Terrain;

    public Orbit GetCurrentOrbit()
    {
        return this.Current_Orbit;
    }

    public double GetHeightFromTerrain()
    {
        return this.Height_From_Terrain;
    }
}

public static class FlightGlobals
{
    public static Vessel ActiveVessel;
}

public static class Planetarium
{
    // Host side: the game's clock
    public static double Universal_Time;

    public static double GetUniversalTime()
    {
        return Universal_Time;
    }
}

public enum SymmetryMethod
{
    Radial,
    Mirror
}

public class EditorLogic
{
    public static EditorLogic fetch = new EditorLogic();
    public static Part SelectedPart;

    public SymmetryMethod symmetryMethod;
}

public static class HighLogic
{
    public static GUISkin Skin = new GUISkin();
}
