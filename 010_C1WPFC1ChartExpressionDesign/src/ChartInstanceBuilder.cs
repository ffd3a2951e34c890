/*
 * Prepares a C1Chart right after the designer creates it. OnInstantiated makes sure the chart has
 * a ChartData and asks it for design-time data. Only when that succeeds does it write Data,
 * MinWidth 240, MinHeight 160 and Children into the chart's document node, so the values appear in
 * the edited markup. Children gets a new legend first if the logical tree holds none. Each write
 * maps a property name through TypeDescriptor to a dependency property reference step, then sets
 * it on the DocumentCompositeNode, ignoring any exception. The remaining overrides only call their
 * base versions.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Expression.DesignModel.InstanceBuilders;
using C1.WPF.C1Chart;
using Microsoft.Expression.DesignModel.Core;
using System.Collections;
using Microsoft.Expression.DesignModel.Properties;
using Microsoft.Expression.DesignModel;

namespace C1.WPF.C1Chart.Expression.Design
{
  public class ChartInstanceBuilder : ContentControlInstanceBuilder
  {
    public override Type BaseType
    {
      get
      {
        return typeof(C1Chart);
      }
    }

    public override object Instantiate(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode)
    {
      return base.Instantiate(context, viewNode);
    }

    /// <summary>
    /// Resolves the named CLR property to its dependency property, then to the project's reference
    /// step. It sets the value on the target's document node and ignores any exception. The cast
    /// requires the document node to be a DocumentCompositeNode.
    /// </summary>
    private void SetProperty(object instance, string propertyName, Microsoft.Expression.DesignModel.Core.ViewNode target, object value)
    {
      PropertyDescriptor pd = TypeDescriptor.GetProperties(instance)[propertyName];
      DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(pd);
      DependencyPropertyReferenceStep dependencyProperty = DependencyPropertyReferenceStep.GetReferenceStep(target.DocumentNode.ProjectContext, instance.GetType(), dependencyPropertyDescriptor.DependencyProperty);
      DocumentCompositeNode dn = (DocumentCompositeNode)target.DocumentNode;
      try
      {
        dn.SetValue(dependencyProperty, value);
      }
      catch
      {
      }
    }

    public override void OnInstantiated(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode target, object instance)
    {
      base.OnInstantiated(context, target, instance);
      // The cast assumes this builder only receives C1Chart instances; any other type throws here.
      C1Chart c1chart = (C1Chart)instance;

      // Guarantees CreateDesignTimeData has an object to run on when the chart arrives without
      // data.
      if( c1chart.Data == null)
        c1chart.Data = new ChartData();

      // A false result ends setup here, so no minimum sizes or legend are added in that case.
      if (!c1chart.Data.CreateDesignTimeData())
        return;
      
      // Writing Data to the document node persists the design-time data in markup rather than only
      // on the live instance.
      PropertyDescriptor pd = TypeDescriptor.GetProperties(instance)["Data"];
      DependencyPropertyDescriptor dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(pd);
      DependencyPropertyReferenceStep dependencyProperty = DependencyPropertyReferenceStep.GetReferenceStep(target.DocumentNode.ProjectContext, instance.GetType(), dependencyPropertyDescriptor.DependencyProperty);
      DocumentCompositeNode dn = (DocumentCompositeNode)target.DocumentNode;
      try
      {
        dn.SetValue(dependencyProperty, c1chart.Data);
      }
      catch { }

      pd = TypeDescriptor.GetProperties(instance)["MinWidth"];
      dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(pd);
      dependencyProperty = DependencyPropertyReferenceStep.GetReferenceStep(target.DocumentNode.ProjectContext, instance.GetType(), dependencyPropertyDescriptor.DependencyProperty);
      try
      {
        // The document write and the instance assignment below are separate. The try guards only
        // the document write, so the live chart still gets MinWidth 240 if the document rejects
        // the value.
        dn.SetValue(dependencyProperty, 240d );
      }
      catch { }
      c1chart.MinWidth = 240d;


      pd = TypeDescriptor.GetProperties(instance)["MinHeight"];
      dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(pd);
      dependencyProperty = DependencyPropertyReferenceStep.GetReferenceStep(target.DocumentNode.ProjectContext, instance.GetType(), dependencyPropertyDescriptor.DependencyProperty);
      try
      {
        dn.SetValue(dependencyProperty, 160d);
      }
      catch { }
      c1chart.MinHeight = 160d;

      // FindLegend searches the whole logical tree under the chart, so a legend nested anywhere
      // keeps a second one from being added.
      C1ChartLegend legend = this.FindLegend(c1chart);
      if (legend == null)
      {
        legend = new C1ChartLegend();
        c1chart.Children.Add(legend);

        // The entire Children collection, including the new legend, is written back so the
        // document matches the instance.
        pd = TypeDescriptor.GetProperties(instance)["Children"];
        dependencyPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(pd);
        dependencyProperty = DependencyPropertyReferenceStep.GetReferenceStep(target.DocumentNode.ProjectContext, instance.GetType(), dependencyPropertyDescriptor.DependencyProperty);
        try
        {
          dn.SetValue(dependencyProperty, c1chart.Children);
        }
        catch { }

      }
    }
    protected override void InstantiateProperties(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode, Microsoft.Expression.DesignModel.Core.DocumentCompositeNode compositeNode)
    {
      base.InstantiateProperties(context, viewNode, compositeNode);
    }
    public override Microsoft.Expression.DesignModel.Core.ViewNode GetViewNode(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.DocumentNode documentNode)
    {
      return base.GetViewNode(context, documentNode);
    }
    protected override object InstantiateTargetType(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode)
    {
      return base.InstantiateTargetType(context, viewNode);
    }
    public override void UpdateInstance(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode)
    {
      base.UpdateInstance(context, viewNode);
    }
    public override void UpdateProperty(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode, Microsoft.Expression.DesignModel.Properties.IPropertyKey propertyKey, Microsoft.Expression.DesignModel.Core.DocumentNode valueNode)
    {
      base.UpdateProperty(context, viewNode, propertyKey, valueNode);
    }

    /// <summary>
    /// Does a depth-first, pre-order walk of the logical tree and returns the first C1ChartLegend
    /// it meets, which can be obj itself. It returns null when the subtree holds none.
    /// </summary>
    private C1ChartLegend FindLegend(DependencyObject obj)
    {
      if (obj is C1ChartLegend)
      {
        return (C1ChartLegend)obj;
      }
      IEnumerable enumerable = LogicalTreeHelper.GetChildren(obj);

      foreach (object child in enumerable)
      {
        // Logical children that are not DependencyObjects, such as plain text content, cannot be
        // searched further and are skipped.
        if (child is DependencyObject)
        {
          C1ChartLegend found = FindLegend((DependencyObject)child);
          if (found != null)
            return found;
        }
      }

      return null;
    }
  }
}
