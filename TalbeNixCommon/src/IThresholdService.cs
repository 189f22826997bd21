/*
 * Declares computing a threshold surface for a bitmap and comparing a bitmap against such a
 * surface.
 */
namespace TalbeNixCommon
{
  public interface IThresholdService
  {
    IBitmap ComparisonThreshold(IBitmap bitmap, IBitmap thresholdSurfaceBitmap);
    IBitmap ComputeThresholdSurface(IBitmap bitmap);
  }
}
