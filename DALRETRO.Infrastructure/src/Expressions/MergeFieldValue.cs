using System.ComponentModel;

namespace DALRETRO.Infrastructure.Expressions
{
    /// <summary>One part of a merged value: a column reference such as "[A]" or "[A. Caption]", or constant text.</summary>
    public class MergeFieldValue : INotifyPropertyChanged
    {
        private string value;

        public string Value
        {
            get { return value; }
            set
            {
                if (this.value == value)
                    return;
                this.value = value;
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs(nameof(Value)));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
