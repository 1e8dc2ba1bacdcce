namespace Welnovel.Panel.UI.ExtControls.Common.Properties
{
     using System.ComponentModel;
     using System.Globalization;
     using System.Resources;

     [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
     [System.Diagnostics.DebuggerNonUserCode]
     public class Resources
     {
          private static ResourceManager resourceMan;

          private static CultureInfo resourceCulture;

          internal Resources()
          {
          }

          [EditorBrowsable(EditorBrowsableState.Advanced)]
          public static ResourceManager ResourceManager
          {
               get
               {
                    if (resourceMan == null)
                    {
                         resourceMan = new ResourceManager("Welnovel.Panel.UI.ExtControls.Common.Properties.Resources", typeof(Resources).Assembly);
                    }
                    return resourceMan;
               }
          }

          [EditorBrowsable(EditorBrowsableState.Advanced)]
          public static CultureInfo Culture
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

          public static string GcGraph_AnalysisSectionName
          {
               get
               {
                    return ResourceManager.GetString("GcGraph_AnalysisSectionName", resourceCulture);
               }
          }

          public static string GraphBase_Analysis
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_Analysis", resourceCulture);
               }
          }

          public static string GraphBase_Blowing
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_Blowing", resourceCulture);
               }
          }

          public static string GraphBase_DrawSections_Exception
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_DrawSections_Exception", resourceCulture);
               }
          }

          public static string GraphBase_Preparing
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_Preparing", resourceCulture);
               }
          }

          public static string GraphBase_Ready
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_Ready", resourceCulture);
               }
          }

          public static string GraphBase_TimeLabel
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_TimeLabel", resourceCulture);
               }
          }

          public static string GraphBase_Waiting
          {
               get
               {
                    return ResourceManager.GetString("GraphBase_Waiting", resourceCulture);
               }
          }

          public static string ProgrammableParamsControl_Blowing
          {
               get
               {
                    return ResourceManager.GetString("ProgrammableParamsControl_Blowing", resourceCulture);
               }
          }

          public static string ProgrammableParamsControl_PreLaunch
          {
               get
               {
                    return ResourceManager.GetString("ProgrammableParamsControl_PreLaunch", resourceCulture);
               }
          }
     }
}
