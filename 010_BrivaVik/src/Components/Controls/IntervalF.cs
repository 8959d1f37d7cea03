/*
 * IntervalF is a float interval whose two endpoints are each marked open or closed. It can be
 * built from bracket characters, the EndpointTypes enum, another interval, or text such as
 * "[1.5,3)", and ToString writes that same text form back. The operators shift or scale both ends
 * by a float and keep the endpoint types. The explicit IRange members compare against plain low
 * and high values, ignore the endpoint types, and return endpoint-free RangeF results.
 */
using System;
using System.Globalization;
using BrivaVik;
using BrivaVik.Ranges;

namespace BrivaVik.Ranges
{
  public struct IntervalF : IRange
  {
    /// <summary>
    /// object.Equals boxes both values and dispatches to the Equals override below, so the field
    /// checks that follow give the same answer for any pair.
    /// </summary>
    public static bool operator == (IntervalF r0, IntervalF r1)
    {
      if (object.Equals(r0, r1))
        return true;
      if (r0.low!=r1.low)
        return false;
      if (r0.high!=r1.high)
        return false;
      if (r0.lowEndpointType != r1.lowEndpointType)
        return false;
      if (r0.highEndpointType != r1.highEndpointType)
        return false;
      return true;
    }
    public static bool operator != (IntervalF r0, IntervalF r1)
    {
      if (object.Equals(r0, r1))
        return false;
      if (r0.low!=r1.low)
        return true;
      if (r0.high!=r1.high)
        return true;
      if (r0.lowEndpointType != r1.lowEndpointType)
        return true;
      if (r0.highEndpointType != r1.highEndpointType)
        return true;
      return false;
    }
    public static IntervalF operator + (IntervalF r, float v)
    {
      return new IntervalF(r.lowEndpointType, r.low+v, r.high+v, r.highEndpointType);
    }
    public static IntervalF operator + (float v, IntervalF r)
    {
      return new IntervalF(r.lowEndpointType, r.low+v, r.high+v, r.highEndpointType);
    }
    public static IntervalF operator - (IntervalF r, float v)
    {
      return new IntervalF(r.lowEndpointType, r.low-v, r.high-v, r.highEndpointType);
    }
    /// <summary>
    /// A negative factor reverses the order of the ends, so the ends and their types trade places:
    /// [1,3) * -2 gives (-6,-2].
    /// </summary>
    public static IntervalF operator * (IntervalF r, float v)
    {
      if (v < 0)
        return new IntervalF(r.highEndpointType, r.high*v, r.low*v, r.lowEndpointType);
      return new IntervalF(r.lowEndpointType, r.low*v, r.high*v, r.highEndpointType);
    }
    public static IntervalF operator * (float v, IntervalF r)
    {
      if (v < 0)
        return new IntervalF(r.highEndpointType, r.high*v, r.low*v, r.lowEndpointType);
      return new IntervalF(r.lowEndpointType, r.low*v, r.high*v, r.highEndpointType);
    }
    /// <summary>
    /// The same end swap as multiplication applies for a negative divisor: [2,4) / -2 gives
    /// (-2,-1].
    /// </summary>
    public static IntervalF operator / (IntervalF r, float v)
    {
      if (v < 0)
        return new IntervalF(r.highEndpointType, r.high/v, r.low/v, r.lowEndpointType);
      return new IntervalF(r.lowEndpointType, r.low/v, r.high/v, r.highEndpointType);
    }
    /// <summary>
    /// The conversion keeps only the two numbers and drops whether each end is open or closed.
    /// </summary>
    public static explicit operator RangeF (IntervalF r)
    {
      return new RangeF(r.low, r.high);
    }
    public static explicit operator RangeD (IntervalF r)
    {
      return new RangeD(r.low, r.high);
    }

    public static IntervalF OpenInterval (float low, float high)
    {
      return new IntervalF('(', low, high, ')');
    }
    public static IntervalF ClosedInterval(float low, float high)
    {
      return new IntervalF('[', low, high, ']');
    }


    private float low;

    public float Low
    {
      get {return low;} 
      set {low=value;}
    }
    
    private float high;
    
    public float High
    {
      get {return high;} 
      set {high=value;}
    }
    
    /// <summary>
    /// Setting Length moves only the high end and keeps low fixed: with low 2, Length = 5 sets high
    /// to 7.
    /// </summary>
    public float Length
    {
      get { return high-low; }
      set { high=low+value; }
    }
    
    public enum EndpointTypes
    {
      Open,
      Closed
    }
    
    private EndpointTypes highEndpointType;
    
    public EndpointTypes MaxType
    {
      get {return highEndpointType;} 
      set {highEndpointType=value;}
    }
    
    private EndpointTypes lowEndpointType;
    
    public EndpointTypes MinType
    {
      get {return lowEndpointType;} 
      set {lowEndpointType=value;}
    }
    

    
    /// <summary>
    /// The text must be a bracket, low, comma, high and a bracket, and numbers use the invariant
    /// culture: "[1.5,3)" gives a closed low end at 1.5 and an open high end at 3.
    /// </summary>
    public IntervalF(string str) : this()
    {
      try
      {
        lowEndpointType = ToEndpointType(str[0]);
        highEndpointType = ToEndpointType(str[str.Length-1]);
        // The outer characters were already read as endpoint types, so only the two numbers and
        // the comma remain.
        str = str.Substring(1, str.Length-2);

        string [] split = str.Split(',');
        float parsedLow=float.Parse(split[0], CultureInfo.InvariantCulture);
        float parsedHigh=float.Parse(split[1], CultureInfo.InvariantCulture);
        low=parsedLow;
        high=parsedHigh;
      }
      catch (Exception)
      {
        // A bad bracket, a missing comma, an unparsable number or an empty or too-short string all
        // surface as this one exception type.
        throw new ArgumentException("Invalid IntervalF endpoint(s)"); 
      }
    }
    
    public IntervalF(IntervalF i) : this()
    {
      this.low = i.low;
      this.high = i.high;
      this.lowEndpointType = i.lowEndpointType;
      this.highEndpointType = i.highEndpointType;
    }
    
    /// <summary>
    /// Either parenthesis means Open and either square bracket means Closed, so '(' and ')' are
    /// interchangeable here. Any other character raises ArgumentOutOfRangeException, named after
    /// the bad parameter.
    /// </summary>
    public IntervalF(char lowEndpointType, float low, float high, char highEndpointType) : this()
    {
      try
      {
        this.lowEndpointType = ToEndpointType(lowEndpointType);
      }
      catch (Exception)
      {
        throw new ArgumentOutOfRangeException("lowEndpointType");
      }

      try
      {
        this.highEndpointType = ToEndpointType(highEndpointType);
      }
      catch (Exception)
      {
        throw new ArgumentOutOfRangeException("highEndpointType");
      }

      this.low = low;
      this.high = high;
    }
    public IntervalF(
      EndpointTypes lowEndpointType, float low, 
      float high, EndpointTypes highEndpointType
      )
      : this()
    {
      // This check rejects enum values cast from integers that match neither named member.
      if ((lowEndpointType==EndpointTypes.Open) || (lowEndpointType==EndpointTypes.Closed))
        this.lowEndpointType=lowEndpointType;
      else
        throw new ArgumentOutOfRangeException("lowEndpointType");
      if ((highEndpointType==EndpointTypes.Open) || (highEndpointType==EndpointTypes.Closed))
        this.highEndpointType=highEndpointType;
      else
        throw new ArgumentOutOfRangeException("highEndpointType");
      this.low=low;
      this.high=high;
    }
    
    private EndpointTypes ToEndpointType (char a)
    {
      if ((a=='(') 
        || (a==')'))
        return EndpointTypes.Open;
      if ((a=='[') 
        || (a==']'))
        return EndpointTypes.Closed; 
      throw new ArgumentOutOfRangeException("Unknown interval char"); 
    }
    
    public IntervalF Clone()
    {
      return new IntervalF(this);
    }

    /// <summary>
    /// An open end excludes its own value and a closed end includes it: for (1,3], 1 is excluded
    /// and 3 is included.
    /// </summary>
    public bool Includes(float f)
    {
      if (f < low)
        return false;
      if ((f==low)&&(lowEndpointType==EndpointTypes.Open))
        return false;

      if (high<f)
        return false;
      if ((high==f)&&(highEndpointType==EndpointTypes.Open))
        return false;
      return true;
    }

    public bool Excludes (float f)
    {
      return Includes(f)==false;
    }

    public override bool Equals(object obj)
    {
      if (obj is IntervalF)
      {
        IntervalF i = (IntervalF)obj;
        if (i.lowEndpointType != lowEndpointType)
          return false;
        if (i.high != high)
          return false;
        if (i.low != low)
          return false;
        if (i.highEndpointType != highEndpointType)
          return false;
        return true;
      }
      return false;
    }

    /// <summary>
    /// The hash truncates the product of the ends, so [2,3] and (2,3) both give 6. Intervals that
    /// are equal always share a hash.
    /// </summary>
    public override int GetHashCode()
    {
      return (int)(low*high);
    }
    
    public override string ToString()
    {
      // The invariant culture keeps '.' as the decimal mark, so the output can be read back by the
      // string constructor.
      object [] os = 
      {
        low.ToString(CultureInfo.InvariantCulture),
        ',',
        high.ToString(CultureInfo.InvariantCulture),
        (highEndpointType==EndpointTypes.Open ? ')' : ']')
      };
      return (lowEndpointType==EndpointTypes.Open ? '(' : '[').ToString()
        +string.Concat(os);
    }

    /// <summary>
    /// The numbers are formatted with the given format string under the current culture, not the
    /// invariant one.
    /// </summary>
    public string ToString(string format)
    {
      object [] os = 
      {
        low.ToString(format),
        ',',
        high.ToString(format),
        (highEndpointType==EndpointTypes.Open ? ')' : ']')
      };
      return (lowEndpointType==EndpointTypes.Open ? '(' : '[').ToString()
        +string.Concat(os);
    }
    #region IRange Members

    double IRange.High
    {
      get { return high; }
    }

    double IRange.Length
    {
      get { return Length; }
    }

    double IRange.Low
    {
      get { return low; }
    }

    IRange IRange.Clone()
    {
      return (IRange)new IntervalF(this);
    }

    /// <summary>
    /// A value is tested against both ends inclusively, even when an end is open.
    /// </summary>
    bool IRange.Includes(double a)
    {
      if (a<low)
        return false;
      if (a>high)
        return false;
      return true;
    }

    /// <summary>
    /// The other range must lie entirely within low..high, ends included.
    /// </summary>
    bool IRange.Includes(IRange a)
    {
      if (a.Low<low)
        return false;
      if (a.Low>high)
        return false;
      if (a.High<low)
        return false;
      if (a.High>high)
        return false;
      return true;
    }

    bool IRange.Excludes(double a)
    {
      if (a<low)
        return true;
      if (a>high)
        return true;
      return false;
    }

    bool IRange.Excludes(IRange a)
    {
      if (a.Low>high)
        return true;
      if (a.High<low)
        return true;
      return false;
    }

    /// <summary>
    /// The value is clamped to the ends: for [0,10], 12 gives 10 and -3 gives 0.
    /// </summary>
    double IRange.Limit(double a)
    {
      if (a>high)
        return high;
      if (a<low)
        return low;
      return a;
    }

    bool IRange.Intersects(IRange a)
    {
      if (a.Low>high)
        return false;
      if (a.High<low)
        return false;
      return true;
    }

    /// <summary>
    /// For [1,5] and [3,8] this returns a RangeF from 3 to 5. A gap between the ranges throws
    /// instead.
    /// </summary>
    IRange IRange.Intersection(IRange a)
    {
      if (a.Low>high)
        throw new NoIntersectionException();
      if (a.High<low)
        throw new NoIntersectionException();
      return new RangeF ((float)Math.Max(low, a.Low), (float)Math.Min(high, a.High));
    }

    /// <summary>
    /// When the global Range.UseStrictUnion is off, disjoint ranges still merge into their hull, so
    /// [1,2] and [4,5] give 1..5. When it is on, a gap throws.
    /// </summary>
    IRange IRange.Union(IRange a)
    {
      if (!Range.UseStrictUnion)
        return new RangeF ((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
      if (a.Low>high)
        throw new NoIntersectionException();
      if (a.High<low)
        throw new NoIntersectionException();
      return new RangeF ((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
    }

    IRange IRange.Union(IRange a, bool strict)
    {
      if (!strict)
        return new RangeF ((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
      if (a.Low > high)
        throw new NoIntersectionException();
      if (a.High < low)
        throw new NoIntersectionException();
      return new RangeF ((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
    }

    #endregion
  }
}
