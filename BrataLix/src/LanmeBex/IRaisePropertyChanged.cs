/*
 * Raises PropertyChanged. The compiler supplies the calling member's name by default.
 */
using Rhino.Geometry;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LanmeBex
{
	public interface IRaisePropertyChanged : INotifyPropertyChanged
	{
		void RaisePropertyChanged([CallerMemberName] string propertyName = "");
	}
}
