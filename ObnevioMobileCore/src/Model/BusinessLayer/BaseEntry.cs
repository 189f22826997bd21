/*
 * Pairs an entity of any IBaseEntryEntity type with a highlight flag that raises a
 * property-changed notification on every set.
 */
using Obnevio.Mobile.Core.Model.BusinessLayer.Contracts;

namespace Obnevio.Mobile.Core.Model.BusinessLayer
{
	public class BaseEntry<TBaseEntryEntity> : UpdatableObject where TBaseEntryEntity : IBaseEntryEntity

	{
		private bool _shouldHighlight;

		public TBaseEntryEntity Entity { get; set; }

		public bool ShouldHighlight
		{
			get => _shouldHighlight;
			set
			{
				_shouldHighlight = value;
				OnPropertyChanged("ShouldHighlight", true);
			}
		}

	}
}
