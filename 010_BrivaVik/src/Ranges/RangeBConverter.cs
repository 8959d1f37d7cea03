/*
 * Lets TypeDescriptor users such as a property grid show a RangeB as text and turn text back into
 * one: ConvertTo returns the "(low.high)" form from RangeB.ToString, ConvertFrom hands strings to
 * RangeB.Parse, and other cases go to ExpandableObjectConverter.
 */
using System.ComponentModel ;
using System.Drawing.Design ;
using System.Globalization ;
using BrivaVik.Ranges ;

internal sealed class RangeBConverter : ExpandableObjectConverter
{
public   override bool CanConvertTo    (ITypeDescriptorContext context, System.Type destinationType ) 
                {       
           if(destinationType == typeof(string)) return true  ;
         return base.CanConvertTo  (context,destinationType) ; 
                }
public   override object ConvertTo     (ITypeDescriptorContext context, CultureInfo  culture,        object  value           , System.Type destinationType )  
                { 
           // A string target with a value that is not a RangeB falls through to the base
           // conversion.
           if(destinationType == typeof(string)) if (value is RangeB)  return value.ToString() ;
         return  base.ConvertTo   (context,culture,value,destinationType) ; 
                }
public    override bool CanConvertFrom  (ITypeDescriptorContext context, System.Type sourceType ) 
                {       
           if(sourceType      == typeof(string)) return true  ;
         return base.CanConvertFrom(context,sourceType)  ; 
                }
public   override object ConvertFrom   (ITypeDescriptorContext context, CultureInfo  culture,        object  value           )  
                { 
           // "(3.10)" becomes low 3, high 10; text missing the brackets or the single dot makes
           // Parse throw.
           if(value           is     string   ) return RangeB.Parse((string)value) ;
    return base.ConvertFrom (context,culture,value) ; 
                }
}
