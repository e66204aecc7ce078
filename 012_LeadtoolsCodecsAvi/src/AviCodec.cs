/*
 * Plugs AVI handling into the codec base by overriding its four filter entry points. Each one
 * casts the raw pointer it receives to the matching unmanaged struct and passes it to the
 * AviUnmanaged function of the same name, returning that function's integer result.
 */
using System;
using Leadtools.Internal;
using Leadtools.Codecs.Avi.Unmanaged;

namespace Leadtools.Codecs.Avi
{
   internal class AviCodec : DefaultCodec
   {
      public AviCodec()
         : base()
      {
      }

      /// <summary>
      /// The unsafe modifier is needed to turn the IntPtr into a typed struct pointer.
      /// </summary>
      public unsafe override int fltInfo(IntPtr dispatch)
      {
         return AviUnmanaged.fltInfo((_INFODISPATCH*)dispatch.ToPointer());
      }

      public unsafe override int fltLoad(IntPtr dispatch)
      {
         return AviUnmanaged.fltLoad((_LOADDISPATCH*)dispatch.ToPointer());
      }

      public unsafe override int fltSave(IntPtr dispatch)
      {
         return AviUnmanaged.fltSave((_SAVEDISPATCH*)dispatch.ToPointer());
      }

      public unsafe override int fltFreeData(IntPtr data, int dataType)
      {
         return AviUnmanaged.fltFreeData((AVISTATE*)data.ToPointer(), (DATATYPE)dataType);
      }
   }
}
