/*
 * Factory helpers that each return a fresh instance of one concrete service, with nothing cached;
 * they create the same types that ImageProcessingUtil.InitializeServices builds directly.
 */
using TalbeNixCommon;

namespace LorriVia
{
    internal static class InstanceUtility
    {
        internal static IBitmapFactory ResolveBitmapFactory()
        {
            return new BitmapFactory();
        }

        internal static IPixelFormatFactory ResolvePixelFormatFactory()
        {
            return new PixelFormatFactory();
        }

        internal static IDataTypeFactory ResolveDataTypeFactory()
        {
            return new DataTypeFactory();
        }

        internal static IThresholdService ResolveThresholdService()
        {
            return new ThresholdService();
        }

        internal static IDewarpService ResolveDewarpService()
        {
            return new DewarpService();
        }
    }
}
