// Stand-in for Prism 5: Microsoft.Practices.Prism.ObservableObject<T>, a value holder that raises PropertyChanged
// ("Value") when the value changes; RegionContext hands one to each view.
using System.ComponentModel;

namespace Microsoft.Practices.Prism
{
    public class ObservableObject<T> : INotifyPropertyChanged
    {
        private T value;

        public event PropertyChangedEventHandler PropertyChanged;

        public T Value
        {
            get { return value; }
            set
            {
                if (object.Equals(this.value, value))
                {
                    return;
                }
                this.value = value;
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs("Value"));
                }
            }
        }
    }
}
