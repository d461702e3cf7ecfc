using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace VALVINOR.Core
{
    /// <summary>
    /// Base of the engine's observable objects. Marked as a data contract so that data-contract
    /// types may derive from it; it has no data members itself. Its objects are serialized by
    /// reference (steps refer to their parents), and derived contracts inherit that.
    /// </summary>
    [DataContract(IsReference = true)]
    public abstract class PropertyChangedCatcher : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged; the name defaults to the calling member's.
        /// </summary>
        public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
