using UnityEngine;

namespace SyveTec
{
	public class Adapter_45 : PartModule
	{
        PartModule.StartState editor_check;

        [KSPField(isPersistant = true)]
        bool Is_Attached = false;
        [KSPField(isPersistant = true)]
        bool Is_Flipped = false;

		public Adapter_45()
		{

		}

		public override void OnStart(PartModule.StartState state)
		{
			this.editor_check = state;

			// Attach and detach hooks are needed only while building, so flight starts skip them.
			if (editor_check == StartState.Editor)
            {
                //hooks the editor attach and detach callbacks
                this.part.OnEditorAttach += new Callback(OnEditorAttach);
                this.part.OnEditorDetach += new Callback(OnEditorDetach);
            }

			base.OnStart(state);
		}

        //This function is called when a part is attached, used to symmeterize 45deg animations
        public void OnEditorAttach()
        {
            // Only the mirrored copy, not the part being held, turns 180 degrees about its local Y
            // axis, and only once. The persisted flags stop a second flip on reattach or reload.
            if (EditorLogic.fetch.symmetryMethod == SymmetryMethod.Mirror && this.part != EditorLogic.SelectedPart && !Is_Attached && !Is_Flipped)
            {
                this.part.transform.Rotate(0, 180f, 0);
                Is_Flipped = true;
            }
            Is_Attached = true;
        }

        //This function is called when a part is detached in the editor
        public void OnEditorDetach()
        {
            //this part is the selected part(picking up) and the counterpart is attached
            if (EditorLogic.SelectedPart == part.getSymmetryCounterPart(0))
            {
                Is_Attached = false;
            }
        }
    }
}
