/*
 * Holds one object of any type in the Data dependency property of a Freezable, so the value can be
 * stored and bound like any other dependency property.
 */
using System.Windows;


namespace PublicSpeakerSharing
{
    using System.Windows;


    public sealed class BindingProxy : System.Windows.Freezable
    {
        public BindingProxy()
        {
        }
        public static readonly System.Windows.DependencyProperty DataProperty = System.Windows.DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy));
        /// <summary>
        /// Freezable calls this when it needs a blank instance to clone into, and returning a
        /// BindingProxy keeps the copy the same type.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get
            {
                return GetValue(DataProperty);
            }

            set
            {
                SetValue(DataProperty, value);
            }
        }
    }
}
