// Stands in for the maker's general library: Obnevio.Display<T>, a value with the text a list shows for it.
namespace Obnevio
{
    public class Display<T>
    {
        public Display(T value)
            : this(value, value == null ? string.Empty : value.ToString())
        {
        }

        public Display(T value, string text)
        {
            Value = value;
            Text = text;
        }

        public T Value { get; set; }

        public string Text { get; private set; }

        public override string ToString()
        {
            return Text;
        }

        public override bool Equals(object obj)
        {
            var other = obj as Display<T>;
            return other != null && Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            return Value == null ? 0 : Value.GetHashCode();
        }
    }
}
