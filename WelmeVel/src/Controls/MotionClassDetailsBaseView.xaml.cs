/*
 * Base view for motion class details panels: exposes bindable settings such as the class index,
 * hand side and colours, and shares one set of resources across instances. When the NameScope
 * property is about to change, the instance merges a static shared ResourceDictionary into its own
 * Resources and then makes its own Resources the shared one, so later instances inherit the keys
 * already collected. On each real size allocation it sets the content Grid's height to fit the
 * header label and description editor and forces a new layout.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MotionClassDetailsBaseView : ContentView
    {
        /// <summary>
        /// TwoWay, unlike the other properties, so changes made by this view flow back to the bound
        /// source.
        /// </summary>
        public static readonly BindableProperty MotionClassIndexProperty =
            BindableProperty.Create("MotionClassIndex",
                                    typeof(int),
                                    typeof(MotionClassDetailsBaseView),
                                    0,
                                    BindingMode.TwoWay);

        public static readonly BindableProperty IsBeBionicProperty =
            BindableProperty.Create("IsBeBionic",
                                    typeof(bool),
                                    typeof(MotionClassDetailsBaseView),
                                    false,
                                    BindingMode.TwoWay);

        /// <summary>
        /// Defaults to true, so an unbound view is laid out as right-handed.
        /// </summary>
        public static readonly BindableProperty IsRightHandProperty =
            BindableProperty.Create("IsRightHand",
                                    typeof(bool),
                                    typeof(MotionClassDetailsBaseView),
                                    true,
                                    BindingMode.OneWay);

        public static readonly BindableProperty CurrentTemplateColorProperty =
            BindableProperty.Create("CurrentTemplateColor",
                                    typeof(Color),
                                    typeof(MotionClassDetailsBaseView),
                                    Color.Transparent,
                                    BindingMode.OneWay);

        public static readonly BindableProperty DefaultBackgroundColorProperty =
            BindableProperty.Create("DefaultBackgroundColor",
                                    typeof(Color),
                                    typeof(MotionClassDetailsBaseView),
                                    Color.Transparent,
                                    BindingMode.OneWay);

        /// <summary>
        /// Guards creation and replacement of resDicToMerge, which is shared by all instances.
        /// </summary>
        protected static readonly object Locker = new object();

        /// <summary>
        /// Null until the first merge; after that, it holds the Resources of the instance that
        /// merged last.
        /// </summary>
        protected static ResourceDictionary resDicToMerge = null;

        protected void MergeResourceDictionary()
        {
            // Double-checked lock: the outer test skips locking once the dictionary exists, and
            // the inner test stops two threads from each creating an empty one.
            if (MotionClassDetailsBaseView.resDicToMerge == null)
            {
                lock (MotionClassDetailsBaseView.Locker)
                {
                    if (MotionClassDetailsBaseView.resDicToMerge == null)
                    {
                        MotionClassDetailsBaseView.resDicToMerge = new ResourceDictionary();
                    }
                }
            }

            // Only missing keys are copied, so a key this instance already defines keeps its own
            // value.
            foreach (KeyValuePair<string, object> item in MotionClassDetailsBaseView.resDicToMerge)
            {
                if (!this.Resources.ContainsKey(item.Key))
                {
                    this.Resources.Add(item.Key, item.Value);
                }
            }

            lock (MotionClassDetailsBaseView.Locker)
            {
                // Handing the shared reference to this instance's Resources lets the next instance
                // copy every key gathered so far, including this one's own.
                MotionClassDetailsBaseView.resDicToMerge = this.Resources;
            }
        }

        public MotionClassDetailsBaseView()
        {
            InitializeComponent();

            // Hooked to PropertyChanging, not PropertyChanged, so the merge runs before the
            // NameScope value is replaced.
            this.PropertyChanging += MotionClassDetailsBaseView_PropertyChanging;
        }

        public int MotionClassIndex
        {
            get
            {
                return (int)base.GetValue(MotionClassIndexProperty);
            }
            set
            {
                base.SetValue(MotionClassIndexProperty, value);
            }
        }

        public bool IsBeBionic
        {
            get
            {
                return (bool)base.GetValue(IsBeBionicProperty);
            }
            set
            {
                base.SetValue(IsBeBionicProperty, value);
            }
        }

        public bool IsRightHand
        {
            get
            {
                return (bool)base.GetValue(IsRightHandProperty);
            }
            set
            {
                base.SetValue(IsRightHandProperty, value);
            }
        }

        public Color CurrentTemplateColor
        {
            get
            {
                return (Color)base.GetValue(CurrentTemplateColorProperty);
            }
            set
            {
                base.SetValue(CurrentTemplateColorProperty, value);
            }
        }

        public Color DefaultBackgroundColor
        {
            get
            {
                return (Color)base.GetValue(DefaultBackgroundColorProperty);
            }
            set
            {
                base.SetValue(DefaultBackgroundColorProperty, value);
            }
        }

        private void MotionClassDetailsBaseView_PropertyChanging(object sender, PropertyChangingEventArgs e)
        {
            if (e.PropertyName == "NameScope")
            {
                this.MergeResourceDictionary();
            }
        }

        //====method overloads====
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Skips allocations with a zero or negative size, as happens before the view is
            // measured, when the child heights are not yet valid.
            if ((width > 0) && (height > 0))
            {
                // Expects Content to be a Grid whose second and third children are TemplatedViews
                // holding the header Label and the description Editor as their first child; any
                // other shape leaves one of the two null and the height is left alone.
                Label lblMotionClassHeader = ((this.Content as Grid)?.Children[1] as TemplatedView)?.Children[0] as Label;
                Editor edtDescription      = ((this.Content as Grid)?.Children[2] as TemplatedView)?.Children[0] as Editor;

                // Height is each child's height plus its top and bottom margins, e.g. label 20 + 4
                // + 4 and editor 60 + 2 + 2 give 92.
                if ((lblMotionClassHeader != null) && (edtDescription != null))
                {
                    ((this.Content as Grid).HeightRequest) = lblMotionClassHeader.Height + lblMotionClassHeader.Margin.Top + lblMotionClassHeader.Margin.Bottom +
                                                             edtDescription.Height        + edtDescription.Margin.Top        + edtDescription.Margin.Bottom;

                    (this.Content as Grid).ForceLayout();
                }
            }
        }
    }
}
