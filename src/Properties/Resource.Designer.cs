namespace DynamoSimulation.RSA.Properties
  {
  using System.Reflection;

  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class Resource
    {
    private static System.Resources.ResourceManager resourceMan;
    private static System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resource()
      {
      }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
      {
      get
        {
        if (object.ReferenceEquals(resourceMan, null))
          {
          System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("DynamoSimulation.RSA.Properties.Resource", typeof(Resource).Assembly);
          resourceMan = temp;
          }
        return resourceMan;
        }
      }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
      {
      get
        {
        return resourceCulture;
        }
      set
        {
        resourceCulture = value;
        }
      }
    }
  }
