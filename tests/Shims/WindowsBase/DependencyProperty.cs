// Test-only shim: an element's registered property, by name (FrameworkElement.HeightProperty).
namespace System.Windows
{
    public sealed class DependencyProperty
    {
        private DependencyProperty(string name, Type propertyType, Type ownerType)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
        }

        public string Name { get; }

        public Type PropertyType { get; }

        public Type OwnerType { get; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType) =>
            new DependencyProperty(name ?? throw new ArgumentNullException(nameof(name)), propertyType ?? throw new ArgumentNullException(nameof(propertyType)), ownerType ?? throw new ArgumentNullException(nameof(ownerType)));

        public override string ToString() => Name;
    }
}
