using System.ComponentModel ;
using System.Drawing.Design ;
using System.Globalization  ;


namespace  BrivaVik.Ranges
{
 /// <summary>
 /// A mutable reference type: limit changes raise Changed, and copies made by Clone start with no
 /// subscribers.
 /// </summary>
 [TypeConverter(typeof(RangeDConverter))]
 public class  RangeD : Range, IChangeable
 {
/// <summary> low limit </summary>
                             protected double low   ;
/// <summary> high limit </summary>
                             protected double high  ;
           /// <summary>changed event</summary>
        private System.EventHandler changed;

        #region Operators
/// <summary>
/// equality compare two D ranges
/// </summary>
        public  static bool              operator == (RangeD r0, RangeD r1)
        {
// Casting to object compares references, so these checks do not call this operator recursively.
if ((object)r0 == (object)r1) return true  ;
if ((object)r0 == null      ) return false ;
if ((object)r1 == null      ) return false ;
if ( r0.low  != r1.low      ) return false ;
if ( r0.high != r1.high     ) return false ;
return true  ;
        }
/// <summary>
/// neqality compare two D ranges
/// </summary>
        public  static bool              operator != (RangeD r0, RangeD r1)
        {
if ((object)r0 == (object)r1) return false ;
if ((object)r0 == null      ) return true  ;
if ((object)r1 == null      ) return true  ;
if ( r0.low  != r1.low      ) return true  ;
if ( r0.high != r1.high     ) return true  ;
return false ;
        }
/// <summary>
/// add D to D range
/// </summary>
        public  static  RangeD           operator + (RangeD  r, double d)
        {
return new RangeD(r.low+d, r.high+d) ;
        }
/// <summary>
/// add D to D range
/// </summary>
        public  static  RangeD           operator + (double d     , RangeD r)
        {
return new RangeD(r.low+d, r.high+d) ;
        }
/// <summary>
/// subtract D from D range
/// </summary>
        public  static  RangeD           operator - (RangeD  r, double d)
        {
return new RangeD(r.low-d, r.high-d) ;
        }

/// <summary>
/// multiply D by D range
/// </summary>
        public  static  RangeD           operator * (RangeD  r, double d)
        {
// The constructor reorders the limits after a negative scale: 1..3 times -2 gives -6..-2.
return new RangeD(r.low*d, r.high*d) ;
        }
/// <summary>
/// multiply D by D range
/// </summary>
        public  static  RangeD           operator * (double d     , RangeD r)
        {
return new RangeD(r.low*d, r.high*d) ;
        }
/// <summary>
/// divide D range by D 
/// </summary>
        public  static  RangeD           operator / (RangeD  r, double d)
        {
return new RangeD(r.low/d, r.high/d) ;
        }

/// <summary>
/// equality compare D range and range
/// </summary>
        public  static bool              operator == (RangeD  r0,     IRange r1)
        {
// This accepts any IRange, so it can report equality where Equals does not, e.g. with a RangeB
// (2.4) and a RangeD 2..4.
if ((object)r0 == (object)r1   ) return true  ;
if ((object)r0 == null         ) return false ;
if ( r1        == null         ) return false ;
if ( r0.low    != r1.Low       ) return false ;
if ( r0.high   != r1.High      ) return false ;
return true  ;
        }
/// <summary>
/// neqality compare D range and range
/// </summary>
        public  static bool              operator != (RangeD  r0,     IRange r1)
        {
if ((object)r0 == (object)r1   ) return false ;
if ((object)r0 == null         ) return true  ;
if ( r1        == null         ) return true  ;
if ( r0.low    != r1.Low       ) return true  ;
if ( r0.high   != r1.High      ) return true  ;
return false ;
        }
/// <summary>
/// convert to S range
/// </summary>
   public  static  explicit              operator RangeS (RangeD  r)
        {
    // Fractional limits are truncated toward zero, e.g. -1.7 becomes -1.
    return new RangeS((short)r.low,(short)r.high) ;
        }
/// <summary>
/// convert to I range
/// </summary>
   public  static  explicit              operator RangeI (RangeD  r)
        {
    return new RangeI((int)r.low,(int)r.high) ;
        }
/// <summary>
/// convert to F range
/// </summary>
   public  static  explicit              operator RangeF (RangeD  r)
        {
    return new RangeF((float)r.low,(float)r.high) ;
        }

#endregion
        #region Static
/// <summary>
/// NaN D range
/// </summary>
 		public   static new RangeD NaN    { get { return new  RangeD(double.NaN,double.NaN) ; }}

/// <summary>
/// parse D-range from D string 
/// </summary>
public 	 static RangeD Parse(string str)
{
// Expects the opening and closing delimiter characters checked below, with the two numbers
// separated by a tab. Because of the tab, a '.' or ',' inside the numbers does not affect the
// split.
str=str.Trim() ;
string[]  h ;
if(str[0] != (char)171) throw new System.Exception("Cannot parse "+typeof(RangeI).Name+" : "+str+" in C#") ;
if(str[str.Length-1] != (char)187) throw new System.Exception("Cannot parse "+typeof(RangeI).Name+" : "+str+" in C#") ;
h = RemoveBraces(str).Split('\t') ;
if(h.Length != 2) throw new System.Exception("Cannot parse "+typeof(RangeI).Name+" : "+str+" in C#") ;
// double.Parse uses the current culture; reversed limits are swapped by the constructor.
return new RangeD(double.Parse(h[0]),double.Parse(h[1])) ;
}
/// <summary>
/// load Drange from binary stream
/// </summary> 
 		   public static RangeD Load(System.IO.BinaryReader br)
		{
            return new RangeD(br) ;
		}
/// <summary>
/// remove braces from string
/// </summary>
private    static string RemoveBraces(string a) 
{
 // A single delimiter character is not stripped as both the opening and the closing one.
 if (a.Length > 1) 
      { // first character is  "
         if (a[0]==(char)171) 
{ // last character is  " 
    if (a[a.Length-1] == (char)187) return a.Substring(1, a.Length-2) ;}} 
return a ;
}    
#endregion
#region Public properties

/// <summary> 
/// Low limit of D range
/// </summary>
        [Description("Low limit of the range")]
        [Browsable(true)]
        public double              Low                      
        { 
get { return low ; }
// The old length is captured before the change so that raising Low past High shifts High to keep
// the span: low 2, high 5, set Low=8 gives high 11.
set { if (low != value) { double  l=high-low ;
                        low  = value ;
if (high<low) high = low+l ;
OnChanged(this,null) ;}}
        }
/// <summary> 
/// High limit of D range
/// </summary>
        [Description("High limit of the range")]
        [Browsable(true)]
        public double              High                      	
        { 
get { return high ; }
set {if (high != value) { double  l=high-low ;
high = value ;
// Likewise, lowering High below Low shifts Low: low 2, high 5, set High=1 gives low -2.
if (high<low) low  = high-l ;
OnChanged(this,null) ;}}
        }     
/// <summary> 
/// Length of D range
/// </summary>
        [Description("Length of the range")]
        [Browsable(true)]
        public  double            Length
        { 
get { return high-low ;}
set { if (value    <  0       )  throw new System.ArgumentOutOfRangeException("value","'Length' cannot be negative."); 
// Low stays fixed and only High moves: low 2, Length 3 gives high 5.
high = low+value ;
}
        }
 #endregion
        #region Constructors
/// <summary>
/// construct default D range
/// </summary>
public   RangeD()                            { low  = 0 ;high = 1 ;} 		
/// <summary>
/// construct D range from other D range
/// </summary>
public   RangeD(RangeD r)                    { if (r==(RangeD)null) throw new System.ArgumentNullException("r") ;
                                            low=r.low;high=r.high;} 		
/// <summary>
/// construct D range from other range
/// </summary>
public   RangeD(IRange r)                   { if (r==null) throw new System.ArgumentNullException("r") ;
                                            // Limits are copied as given, without reordering.
                                            low=r.Low;high=r.High;} 		
/// <summary>
/// construct D range rrom two D numbers 
/// </summary>
public   RangeD(double low,double high)       { if (low>high) {this.high=low ;this.low=high ;return ;}
                                            this.low=low;this.high=high;} 		
/// <summary>
/// load D range from binary stream
/// </summary>
protected RangeD(System.IO.BinaryReader br) { double  v0,v1 ;v0 =  br.ReadDouble();  v1 =  br.ReadDouble () ;
// Data stored with low > high is rejected rather than swapped; equal limits load.
if (v0>v1) throw new System.Exception("Cannot load version "+this.GetType().Name+" range data with low>high") ;
low = v0 ; high= v1 ;
}
        #endregion
        #region Public methods
/// <summary>
/// clone this range
/// </summary>
public   RangeD                  Clone      (                          )       { return (RangeD)clone();  } 		
/// <summary>
/// check if D value within range 
/// </summary>
public   override bool				     Includes   (double  value            ) { if (value>high) return false ; if (value<low) return false ;return true ; } 		
/// <summary>
/// set D limits to values of other D range (fiter on loop)
/// </summary>
public    void                    Set        (RangeD  r                 ) { Set(r.low,r.high) ; }
/// <summary>
/// set range limits
/// </summary>
public    void                    Set        (double low,double high)
{
bool c=false ;
// A reversed pair recurses once with the limits swapped, so Set(5,2) acts as Set(2,5); Changed
// fires at most once, and only if a limit actually changed.
if (high<low) { Set(high,low) ; return ; }
if( low  != this.low  ) { this.low  = low ; c=true ; }
if( high != this.high )  { this.high = high; c=true ; }
if(c) OnChanged(this,null) ;
}
/// <summary>
/// standard equals, with null and equivalence checks
/// </summary> 			
public override bool                        Equals     ( object obj)
         {
    RangeD r = obj as RangeD ;
    if(r!=(RangeD)null) { if (low.Equals(r.low)) return high.Equals(r.high) ;  }
            return false ;
         }  

/// <summary>
/// save D range
/// </summary>
public  void                     Save       (System.IO.BinaryWriter bw)    { if (low  > high)  throw new System.Exception("Cannot save version "+GetType().Name+" range data with low>high") ;
// The write order, low then high, must match the read order in the loading constructor.
bw.Write( low) ;
bw.Write( high) ;   } 
#endregion
        #region Overrides
/// <summary>
/// standard GetHashCode()  for sets 
/// </summary>
    public override int                     GetHashCode()
         {
   // The code follows the limits, so a RangeD must not be changed while it is a key in a hashed
   // collection.
   return (int)(low*high) ;       
         }

/// <summary>
/// cast clone-able as clone
/// </summary>
 protected override object                            clone  (  )    {         return (RangeD )new RangeD(this) ; }
/// <summary>
/// low property as double access
/// </summary>
        protected override            double   getLow  (  )       {return low;}
/// <summary>
/// low property as double access
/// </summary>
        protected override            void   setLow  (  double  v)      {low=v;}
/// <summary>
/// high property as double access
/// </summary>
        protected override            double   getHigh (  )       {return high;}
/// <summary>
/// high property as double access
/// </summary>	
        protected override            void   setHigh (  double  v )      {high=v;}
#endregion
        #region IChangeable
  protected virtual void OnChanged(object sender, System.EventArgs args)
        {
// A throwing handler stops the handlers after it in the invocation list, but the exception never
// reaches the setter that raised the event.
try { changed?.Invoke(sender,args);} catch (System.Exception e) {}
        } 
        public event System.EventHandler Changed
        {
            add
            {
                // A compare-and-swap loop retries when another thread replaced the delegate
                // between the read and the exchange, so concurrent subscriptions are not lost.
                System.EventHandler d, e, a = this.changed;
                do
                {
                    e = a;
                    d  = (System.EventHandler)System.Delegate.Combine(e, value);
                    a  = System.Threading.Interlocked.CompareExchange(ref this.changed, d, e);
                }
                while (object.ReferenceEquals(a, e) == false);

            }
            remove
            {
                System.EventHandler d, e, a = this.changed;
                do
                {
                    e = a;
                    d  = (System.EventHandler)System.Delegate.Remove(e, value);
                    a  = System.Threading.Interlocked.CompareExchange(ref this.changed, d, e);
                }
                while (object.ReferenceEquals(a, e) == false);
            }
        }

#endregion
        #region Ccomparisons
/// <summary>
/// compare function for the sort routine - by Low increasing order 
/// </summary>
public  static  class Comparisons
{
/// <summary>
/// Used as Comparison delegates, e.g. with List.Sort; the descending variants swap the arguments to
/// reverse the order.
/// </summary>
public static int ByLowAscending     (RangeD r0, RangeD r1)  { return r0.Low.CompareTo(r1.Low) ; }
public static int ByLowDescending    (RangeD r0, RangeD r1)  { return r1.Low.CompareTo(r0.Low) ; }
public static int ByHighAscending    (RangeD r0, RangeD r1)  { return r0.High.CompareTo(r1.High) ; }
public static int ByHighDescending   (RangeD r0, RangeD r1)  { return r1.High.CompareTo(r0.High) ; }
public static int ByLengthAscending  (RangeD r0, RangeD r1)  { return r0.Length.CompareTo(r1.Length) ; }
public static int ByLengthDescending (RangeD r0, RangeD r1)  { return r1.Length.CompareTo(r0.Length) ; }
}
#endregion
    }
}

 internal sealed class RangeDConverter : ExpandableObjectConverter
 {
    public override bool CanConvertTo (ITypeDescriptorContext context, System.Type destinationType ) 
    {       
            if(destinationType == typeof(string)) return true  ;
			return base.CanConvertTo  (context,destinationType) ; 
	}
    public override object ConvertTo  (ITypeDescriptorContext context, CultureInfo  culture, object value,  System.Type destinationType )  
    { 
            if(destinationType == typeof(string)) if (value is BrivaVik.Ranges.RangeD)  return value.ToString() ;
            return  base.ConvertTo   (context,culture,value,destinationType) ; 
	}
    public override bool CanConvertFrom (ITypeDescriptorContext context, System.Type sourceType) 
    {       
            if(sourceType == typeof(string)) return true  ;
           return base.CanConvertFrom(context,sourceType)  ; 
	}
    public override object ConvertFrom (ITypeDescriptorContext context, CultureInfo culture, object value)  
    { 
           // The culture argument is ignored; Parse reads the numbers with the current culture.
           if(value is string)  return BrivaVik.Ranges.RangeD.Parse((string)value) ;
            return base.ConvertFrom (context,culture,value) ; 
	}
 }
