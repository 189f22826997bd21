/*
 * Holds several maps with one current map; MapSelected picks one.
 */
using System.Collections.Generic;

namespace Obnevio.Mobile.Core.Util
{
    public interface IContainMultipleMaps
    {
        IMap CurrentMap { get; }

        List<IMap> Maps { get; }

        void MapSelected(IMap map);
    }
}
