/*
 * Declares detecting flat page quads in a bitmap and dewarping a bitmap by one quad.
 */
namespace TalbeNixCommon
{
  public interface IDewarpService
  {
    IQuadArray FlatPageDetect(IBitmap bitmap);
    IBitmap FlatPageDewarp(IBitmap bitmap, IQuad quad);
  }
}
