/*
 * Value types pairing a numeric depth or type code with a display name; PixelFormat also holds its
 * PixelDepth and channel count, and both compare and hash by code alone.
 */
using System;

namespace TalbeNixCommon
{
  public class PixelDepth : IEquatable<PixelDepth>
  {
    private int m_cvDepth;
    private String m_depthName;

    public int CvDepth
    {
      get { return m_cvDepth; }
    }

    public String Name
    {
      get { return m_depthName; }
    }

    public PixelDepth(int cvDepth, String depthName)
    {
      m_cvDepth = cvDepth;
      m_depthName = depthName;
    }

    public override bool Equals(Object obj)
    {
      // The as cast yields null for objects that are not PixelDepth, so those and null compare
      // unequal.
      return Equals(obj as PixelDepth);
    }

    public bool Equals(PixelDepth other)
    {
      if (other == null)
      {
        return false;
      }

      // The name is ignored: two depths with equal codes but different names are equal, which
      // keeps this consistent with GetHashCode.
      return m_cvDepth == other.m_cvDepth;
    }

    public override String ToString()
    {
      // A depth named X prints as PixelDepth("X"); a null name prints as PixelDepth("").
      return "PixelDepth(\"" + m_depthName + "\")";
    }

    public override int GetHashCode()
    {
      return m_cvDepth.GetHashCode();
    }
  }

  public class PixelFormat : IEquatable<PixelFormat>
  {
    private int m_cvType;
    private PixelDepth m_depth;
    private int m_channels;
    private String m_name;

    public int CvType
    {
      get { return m_cvType; }
    }

    public PixelDepth Depth
    {
      get { return m_depth; }
    }

    public int CvDepth
    {
      // This and DepthName read through m_depth, so they need the depth passed to the constructor
      // to be non-null.
      get { return m_depth.CvDepth; }
    }

    public String DepthName
    {
      get { return m_depth.Name; }
    }

    public int Channels
    {
      get { return m_channels; }
    }

    public String Name
    {
      get { return m_name; }
    }

    public PixelFormat(int cvType, PixelDepth depth, int channels, String name)
    {
      m_cvType = cvType;
      m_depth = depth;
      m_channels = channels;
      m_name = name;
    }

    public override bool Equals(Object obj)
    {
      return Equals(obj as PixelFormat);
    }

    public bool Equals(PixelFormat other)
    {
      if (other == null)
      {
        return false;
      }

      // Only CvType decides equality; depth, channels and name are not compared.
      return m_cvType == other.m_cvType;
    }

    public override String ToString()
    {
      return "PixelFormat(\"" + m_name + "\")";
    }

    public override int GetHashCode()
    {
      return m_cvType.GetHashCode();
    }
  }
}
