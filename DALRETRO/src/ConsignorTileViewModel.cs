/*
 * Holds the bindable state of one consignor tile: a display name, a just-merged flag, a background
 * brush of its own and the list of original names the tile stands for. DisplayName and
 * JustMergedInto raise PropertyChanged only when the value really changes; RippleOrigin and the
 * collections raise nothing.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace DALRETRO
{
    public partial class ConsignorTileViewModel : INotifyPropertyChanged
    {
        public Point? RippleOrigin { get; set; }
        private string _displayName;
        public string DisplayName
        {
            get => _displayName;
            set
            {
                // Assigning an equal value, including null over null, is ignored, so repeated
                // assignments don't retrigger bindings.
                if (_displayName != value)
                {
                    _displayName = value;
                    OnPropertyChanged(nameof(DisplayName));
                }
            }
        }
        private bool _justMergedInto = false;
        public bool JustMergedInto
        {
            get => _justMergedInto;
            set
            {
                if (_justMergedInto != value)
                {
                    _justMergedInto = value;
                    OnPropertyChanged(nameof(JustMergedInto));
                }
            }
        }

        public SolidColorBrush BackgroundBrush { get; } = new SolidColorBrush(Colors.WhiteSmoke);
        /// <summary>
        /// Starts with the single name passed to the constructor; the list itself can't be
        /// replaced, only added to.
        /// </summary>
        public List<string> OriginalNames { get; } = new List<string>();

        public ConsignorTileViewModel(string originalName)
        {
            DisplayName = originalName;
            OriginalNames.Add(originalName);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
