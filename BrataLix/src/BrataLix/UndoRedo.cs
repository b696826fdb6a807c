/*
 * Registers a custom Rhino undo step. When that step is undone, it runs the undo action and
 * registers a new step with the two actions swapped, so undo and redo keep alternating.
 */
using Rhino;
using Rhino.Commands;
using System;

namespace BrataLix
{
    public class UndoRedo
    {
        RhinoDoc Doc;
        Action Undo;
        Action Redo;
        string Description;

        public UndoRedo(RhinoDoc doc, Action undo, Action redo, string description = "UndoRedo")
        {
            Doc = doc;
            Undo = undo;
            Redo = redo;
            Description = description;
            Doc.AddCustomUndoEvent(Description, OnUndo);
        }

        public void OnUndo(object sender, CustomUndoEventArgs e)
        {
            Undo?.Invoke();
            new UndoRedo(Doc, Redo, Undo, Description);
        }
    }
}
