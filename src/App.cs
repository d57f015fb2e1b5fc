using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace BillApp
{
    public class App1
    {
        public App1()
        {
        }
    }
    public partial class App : Application
    {
        /// <summary>
        /// Pages call the remote service through this property, so it must be assigned before any
        /// page makes a call; until then it is null.
        /// </summary>
        public static TodoItemManager TodoManager
        {
            get;
            set;
        }
        public static string Vers;
        public static string Pltform;
        public static int ScreenWidth,ScreenHeight;
        public App()
        {
            InitializeComponent();

            // Makes sure a resource dictionary exists before the style is added to the resources
            // at the end of the constructor.
            if (Current.Resources == null)
            {
                Current.Resources = new ResourceDictionary();
            }
            // Properties.Add throws on an existing key, so stale entries are removed first. The
            // values Vers and Pltform hold at construction time then replace them, or null if they
            // were never set.
            if (Current.Properties.ContainsKey("Version"))//if version is already present
            { 
                Current.Properties.Remove("Version");
            }
            if (Current.Properties.ContainsKey("Platform"))//if platform is already present
            {
                Current.Properties.Remove("Platform");
            }
            Current.Properties.Add("Version", Vers);
            Current.Properties.Add("Platform", Pltform);
            //----MAIN HEADER LABEL STYLE-----//
            string Text = "elvoNix";
            var mainheaderlabelStyle = new Style (typeof(Label)) {
                Setters = {
                    new Setter {
                        Property = Label.TextProperty,
                        Value = Text
                    },
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = Color.FromHex("#ffffff")
                    },
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = 20
                    },
                    new Setter {
                        Property = Label.FontFamilyProperty,
                        Value = "Times New Roman"
                    },
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.Bold
                    },
                    new Setter {
                        Property = Label.VerticalTextAlignmentProperty,
                        Value = TextAlignment.Center
                    },
                    new Setter {
                        Property = Label.HorizontalTextAlignmentProperty,
                        Value = TextAlignment.Center
                    }
                }
            };
            // Because the style is registered under a key, it applies only to labels that name it,
            // and it sets their Text as well as their look.
            Resources.Add ("mainheaderlabelStyle",mainheaderlabelStyle);
            MainPage = new BillApp.Views.Login();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
