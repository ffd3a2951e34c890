/*
 * Supplies the designer's instance builder for ChartData, reporting ChartData as its base type and
 * otherwise leaving creation to the inherited CLR object builder.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Expression.DesignModel.InstanceBuilders;
using C1.WPF.C1Chart;
using Microsoft.Expression.DesignModel.Core;

namespace C1.WPF.C1Chart.Expression.Design
{
  public class ChartDataInstanceBuilder : ClrObjectInstanceBuilder
  {
    public override Type BaseType
    {
      get
      {
        return typeof(ChartData);
      }
    }

        public override object Instantiate(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode viewNode)
        {
            return base.Instantiate(context, viewNode);
        }
        /// <summary>
        /// Adds no design-time setup, unlike the chart builder, which fills ChartData after the
        /// chart is created.
        /// </summary>
        public override void OnInstantiated(Microsoft.Expression.DesignModel.Core.IInstanceBuilderContext context, Microsoft.Expression.DesignModel.Core.ViewNode target, object instance)
        {
            base.OnInstantiated(context, target, instance);
        }
  }
}
