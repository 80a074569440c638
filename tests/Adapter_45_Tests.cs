/*
 * Tests the 45-degree adapter's editor symmetry. Each test pairs two parts as each other's
 * counterpart, starts an adapter on each in the editor state and marks one as held. It then fires
 * the parts' attach and detach callbacks and checks the summed Y rotation. Only the mirrored copy
 * should turn 180 under mirror symmetry, nothing under radial symmetry, never twice on re-attach,
 * and a flight start should hook nothing.
 */
using Xunit;

// The modules share the game's static state (the editor, the active vessel, the window lock)
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SyveTec
{
    public class Adapter_45_Tests
    {
        Part Held = new Part();
        Part Mirrored = new Part();

        public Adapter_45_Tests()
        {
            this.Held.Symmetry_Counterparts.Add(this.Mirrored);
            this.Mirrored.Symmetry_Counterparts.Add(this.Held);
            new Adapter_45 { part = this.Held }.OnStart(PartModule.StartState.Editor);
            new Adapter_45 { part = this.Mirrored }.OnStart(PartModule.StartState.Editor);
            // These are static, so each test's constructor sets them again and a test that changes
            // them cannot leak into the next.
            EditorLogic.fetch.symmetryMethod = SymmetryMethod.Mirror;
            EditorLogic.SelectedPart = this.Held;
        }

        void Attach_Both()
        {
            this.Held.OnEditorAttach();
            this.Mirrored.OnEditorAttach();
        }

        /// <summary>
        /// The second pass still expects 180, not 360, so a detach and re-attach must not flip the
        /// copy again.
        /// </summary>
        [Fact]
        public void Mirror_Attach_Flips_The_Mirrored_Copy_Once()
        {
            Attach_Both();
            Assert.Equal(0f, this.Held.transform.Angles.y);
            Assert.Equal(180f, this.Mirrored.transform.Angles.y);

            this.Held.OnEditorDetach();
            this.Mirrored.OnEditorDetach();
            Attach_Both();
            Assert.Equal(0f, this.Held.transform.Angles.y);
            Assert.Equal(180f, this.Mirrored.transform.Angles.y);
        }

        [Fact]
        public void Radial_Symmetry_Flips_Nothing()
        {
            EditorLogic.fetch.symmetryMethod = SymmetryMethod.Radial;
            Attach_Both();
            Assert.Equal(0f, this.Mirrored.transform.Angles.y);
        }

        /// <summary>
        /// The mirrored part is first detached while it is itself the selected part, and its
        /// re-attach stays at 0. Only after a detach while its counterpart (the held part) is
        /// selected does the re-attach flip it to 180.
        /// </summary>
        [Fact]
        public void Detach_Counts_Only_When_The_Counterpart_Is_Picked_Up()
        {
            // Attached under radial symmetry, so not yet flipped
            EditorLogic.fetch.symmetryMethod = SymmetryMethod.Radial;
            Attach_Both();
            EditorLogic.fetch.symmetryMethod = SymmetryMethod.Mirror;

            EditorLogic.SelectedPart = this.Mirrored;
            this.Mirrored.OnEditorDetach();
            EditorLogic.SelectedPart = this.Held;
            this.Mirrored.OnEditorAttach();
            Assert.Equal(0f, this.Mirrored.transform.Angles.y);

            this.Mirrored.OnEditorDetach();
            this.Mirrored.OnEditorAttach();
            Assert.Equal(180f, this.Mirrored.transform.Angles.y);
        }

        /// <summary>
        /// A flying start leaves both editor callbacks null.
        /// </summary>
        [Fact]
        public void Flight_Start_Hooks_Nothing()
        {
            Part part = new Part();
            new Adapter_45 { part = part }.OnStart(PartModule.StartState.Flying);
            Assert.Null(part.OnEditorAttach);
            Assert.Null(part.OnEditorDetach);
        }
    }
}
