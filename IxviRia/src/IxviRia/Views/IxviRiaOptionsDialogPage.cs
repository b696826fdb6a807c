/*
 * Adds an "IxviRia" page to Rhino's options dialog and passes the dialog's apply and cancel calls
 * on to a settings panel, which is built for the given document the first time the dialog asks for
 * it.
 */
using Rhino.UI;
using Rhino.Geometry;
using Eto.Forms;
using Eto.Drawing;

namespace IxviRia.Views
{
  class IxviRiaOptionsDialogPage : OptionsDialogPage
  {
    IxviRiaOptionsDialogPageControl pageControl;
    Rhino.RhinoDoc Doc;

    void OnChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      Modified = true;
    }

    internal IxviRiaOptionsDialogPage(Rhino.RhinoDoc doc) : base("IxviRia")
    {
      Doc = doc;
    }

    public override bool OnApply()
    {
      // If the panel was never built, nothing was edited, so apply reports success.
      return pageControl == null || pageControl.OnApply();
    }

    public override void OnCancel()
    {
      if (pageControl != null)
        pageControl.OnCancel();
    }

    public override object PageControl
    {
      get { return pageControl ?? (pageControl = new IxviRiaOptionsDialogPageControl(Doc)); }
    }
  }
}
