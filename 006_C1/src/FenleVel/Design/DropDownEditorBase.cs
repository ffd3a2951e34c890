using System;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Windows.Forms.Design.Behavior;

namespace C1.FenleVel.Design
{
  /// <summary>
  /// Base class for the drop-down text editor control that is the UI for the text property editor.
  /// </summary>
  internal class DropDownEditorControlBase : UserControl
  {
		private ITypeDescriptorContext _typeDescriptorContext;
    private IWindowsFormsEditorService _editorService;
    private IServiceProvider _serviceProvider;
    /// <summary>
    /// This counter lets update blocks be nested. Each BeginUpdate must be matched by an EndUpdate,
    /// or UpdateLocked stays true.
    /// </summary>
    private int _lockUpdate;

    /// <summary>
    /// Initializes a new instance of the <see cref="DropDownEditorControlBase"/> class.
    /// </summary>
    public DropDownEditorControlBase()
    {
    }

    protected void BeginUpdate()
    {
      _lockUpdate++;
    }

    protected void EndUpdate()
    {
      _lockUpdate--;
    }

    protected bool UpdateLocked
    {
      get
      {
        return (_lockUpdate != 0);
      }
    }

    /// <summary>
    /// Called when editor value changed.
    /// </summary>
    protected void PropertyChanged()
    {
      // Without the component and a service provider there is no way to tell the designer, so the
      // change is not reported.
      if (_typeDescriptorContext == null || _typeDescriptorContext.Instance == null || _serviceProvider == null)
        return;

      IComponentChangeService ccs = (IComponentChangeService)_serviceProvider.GetService(
        typeof(IComponentChangeService));
      if (ccs != null)
      {
				// Null member and values mark the whole component as changed, so the designer
				// marks it as modified.
				ccs.OnComponentChanged(_typeDescriptorContext.Instance, null, null, null);
      }
    }

    protected void CloseDropDown()
    {
      if (_editorService != null)
      {
        _editorService.CloseDropDown();
      }
    }

    /// <summary>
    /// Gets or sets <see cref="IServiceProvider"/> used to get <see cref="IWindowsFormsEditorService"/> implementation.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public IServiceProvider ServiceProvider
    {
      get
      {
        return _serviceProvider;
      }
      set
      {
        _serviceProvider = value;
      }
    }

    /// <summary>
    /// Gets or sets <see cref="IWindowsFormsEditorService"/> used to display and close the editor control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IWindowsFormsEditorService EditorService
    {
      get
      {
        return _editorService;
      }
      set
      {
        _editorService = value;
      }
    }

    /// <summary>
    /// Gets or sets the component context information for the editor control.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public ITypeDescriptorContext TypeDescriptorContext
    {
      get
      {
				return _typeDescriptorContext;
      }
      set
      {
				_typeDescriptorContext = value;
			}
		}

    /// <summary>
    /// Gets or sets the value of the editor.
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual object Value
		{
			get
			{
        // The base holds no value. Derived controls override both accessors, or EditValue returns
        // null.
        return null;
			}
			set
			{
			}
		}
  }

  /// <summary>
  /// Base class for implementing drop-down text editor UITypeEditors.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public abstract class DropDownEditorBase : UITypeEditor
  {
    /// <summary>
    /// Gets the type of editor control which provides UI to edit value in property grid.
    /// </summary>
    /// <returns>Editor control type.</returns>
    protected abstract Type GetControlType();

    /// <summary>
    /// Indicates this editor provides UI in drop-down field.
    /// </summary>
    /// <param name="context">Description of a type.</param>
    /// <returns>DropDown</returns>
    public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.DropDown;
    }

    /// <summary>
    /// Returns false.
    /// </summary>
		public override bool IsDropDownResizable
		{
			get
			{
				return false;
			}
		}

    /// <summary>
    /// Sets dropped down control and displays it as a drop down element for property value.
    /// </summary>
    /// <param name="context">Description of a type.</param>
    /// <param name="provider">Services that can be used for additional feature implementations.</param>
    /// <param name="value">Value of the given pair "Component.Property".</param>
    /// <returns>New value of the property</returns>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without an editor service no drop-down can be shown, so the value comes back
			// unchanged.
			if (provider == null)
				return value;

      IWindowsFormsEditorService service = provider.GetService(
        typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
			if (service == null)
        return value;

      Type t = GetControlType();
      // The control type must derive from DropDownEditorControlBase and have a public
      // parameterless constructor, or the cast or CreateInstance throws.
      using (DropDownEditorControlBase ctrl = (DropDownEditorControlBase)Activator.CreateInstance(t))
      {
        // All services and the context are set before Value, so a derived Value setter can use
        // them.
        ctrl.EditorService = service;
        ctrl.ServiceProvider = provider;
        ctrl.TypeDescriptorContext = context;
        ctrl.Value = value;
        // DropDownControl blocks until the drop-down closes, so the value read next is the final
        // edit.
        service.DropDownControl(ctrl);
        return ctrl.Value;
      }
		}
	}
}
