/*
 * Registers the chart and chart-data instance builders with the designer's shared
 * InstanceBuilderFactory. It finds the factory's RegisterHandler member by reflection, including
 * non-public members, and calls it with one new builder of each kind.
 */
using Microsoft.Windows.Design.Metadata;
using System.Reflection;
using C1.WPF.C1Chart;
using Microsoft.Expression.DesignModel.InstanceBuilders;

namespace C1.WPF.C1Chart.Expression.Design
{
  public class MetaData1 : IRegisterMetadata
  {
    #region IRegisterMetadata Members

    public void Register()
    {
      InstanceBuilderFactory factory = InstanceBuilderFactory.Instance;
      MemberInfo[] allInstanceMembers = factory.GetType().GetMembers(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

      // Every member named RegisterHandler gets both builders. Any such member that is not a
      // method makes the cast throw.
      for (int i = 0; i < allInstanceMembers.Length; i++)
      {
        if (allInstanceMembers[i].Name == "RegisterHandler")
        {
          MethodInfo memberInfo = (MethodInfo)allInstanceMembers[i];
          memberInfo.Invoke(factory, new object[] { new ChartInstanceBuilder() });
          memberInfo.Invoke(factory, new object[] { new ChartDataInstanceBuilder() });
        }
      }
    }

    #endregion
  }
}
