/*
 * Builds an e-mail with a subject, a body, recipients and attachment paths, and passes it to
 * MAPISendMail in MAPI32.DLL. ShowDialog starts a background STA thread that runs ShowMail and
 * blocks only until ShowMail signals the reset event, which happens just before the native call,
 * so the caller can continue while that call runs. ShowMail marshals the recipients and
 * attachments into unmanaged arrays of sequential structures, calls MAPISendMail, frees the
 * arrays, and for any result code other than 0 or 1 posts an error dialog to the UI dispatcher.
 * Recipient and RecipientCollection hold the addresses and turn them into MapiRecipDesc blocks
 * owned by a disposable InteropRecipientCollection.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using BRAVATRO.Shell.Properties;
using BRAVATRO.Shell.Controls;


namespace BRAVATRO.Shell
{
  public class MapiMailMessage
  {
    #region RecipientType enum

    /// <summary>
    /// These values are written into MapiRecipDesc.RecipientClass.
    /// </summary>
    public enum RecipientType
    {
      To = 1,
      Cc = 2,
      Bcc = 3
    }

    #endregion

    #region Fields

    private string _body;
    /// <summary>
    /// Attachment paths; AllocAttachments reads each entry as a string.
    /// </summary>
    private readonly ArrayList _files;
    /// <summary>
    /// Set by ShowMail just before the native call. ShowDialog waits on it and then resets it so
    /// the message can be shown again.
    /// </summary>
    private readonly ManualResetEvent _manualResetEvent;
    private readonly RecipientCollection _recipientCollection;
    private string _subject;

    #endregion

    #region Platform Invoke Code

    internal class MapiHelperInterop
    {
      #region Constants

      public const int MapiLogonUi = 0x00000001;

      #endregion

      [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
      public static extern int MAPILogon(IntPtr hwnd, string prf, string pw,
                                         int flg, int rsv, ref IntPtr sess);

      [DllImport("MAPI32.DLL")]
      public static extern int MAPISendMail(IntPtr session, IntPtr hwnd,
                                            MapiMessage message, int flg, int rsv);

      /// <summary>
      /// Field order and types must match the native structure. Strings marshal as ANSI pointers by
      /// default.
      /// </summary>
      [StructLayout(LayoutKind.Sequential)]
      public class MapiMessage
      {
        public int Reserved;
        public string Subject;
        public string NoteText;
        public string MessageType;
        public string DateReceived;
        public string ConversationID;
        public int Flags;
        public IntPtr Originator = IntPtr.Zero;
        public int RecipientCount;
        public IntPtr Recipients = IntPtr.Zero;
        public int FileCount;
        public IntPtr Files = IntPtr.Zero;
      }

      [StructLayout(LayoutKind.Sequential)]
      public class MapiRecipDesc
      {
        public int Reserved;
        public int RecipientClass;
        public string Name;
        public string Address;
        public int eIDSize;
        public IntPtr EntryID = IntPtr.Zero;
      }
    }

    #endregion

    #region · Constructors ·

    public MapiMailMessage()
    {
      _files = new ArrayList();
      _recipientCollection = new RecipientCollection();
      _manualResetEvent = new ManualResetEvent(false);
    }

    #endregion

    #region · Methods ·

    private void ShowMail()
    {
      var message = new MapiHelperInterop.MapiMessage();
// ReSharper disable UseObjectOrCollectionInitializer
      using (RecipientCollection.InteropRecipientCollection recips = _recipientCollection.GetInteropRepresentation())
      {
        message.Subject = _subject;
        message.NoteText = _body;
        // Zero when there are no recipients, together with a count of zero.
        message.Recipients = recips.Handle;
        message.RecipientCount = _recipientCollection.Count;
        if (_files.Count > 0)
        {
          // FileCount is written through the out parameter; it stays 0, and Files stays zero, when
          // AllocAttachments rejects the list.
          message.Files = AllocAttachments(out message.FileCount);
        }
        // Releases ShowDialog before the native call, so the caller is not held for the whole
        // MAPISendMail call.
        _manualResetEvent.Set();
        int error = MapiHelperInterop.MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, 8, 0);

        if (_files.Count > 0)
        {
          // Freed after the call returns, whatever the result.
          DeallocFiles(message);
        }

        if (error == 0 || error == 1)
        {
          return;
        }

        Action action = () => MessageDialog.Show(Resources.AnErrorOccurredWhileSendingTheEmail,
                                                 Application.Current.MainWindow.Title, MessageBoxButton.OK,
                                                 MessageBoxImage.Error, MessageBoxResult.None);
        // BeginInvoke shows the dialog on the UI thread, because this code runs on the worker
        // thread.
        Application.Current.Dispatcher.BeginInvoke(action);
        LogErrorMapi(error);
// ReSharper restore UseObjectOrCollectionInitializer
      }
    }

    private static void DeallocFiles(MapiHelperInterop.MapiMessage message)
    {
      if (message.Files == IntPtr.Zero)
      {
        return;
      }
      var fileDescrType = typeof (MapiFileDescriptor);
      int fileDescSize = Marshal.SizeOf(fileDescrType);
      // Walks the contiguous block that AllocAttachments built. With three files of size S, the
      // structures sit at base, base+S and base+2S.
      int currentPtr = message.Files.ToInt32();
      for (int i = 0; i < message.FileCount; i++)
      {
        // DestroyStructure frees the strings that StructureToPtr allocated for each descriptor,
        // before the block itself is released.
        Marshal.DestroyStructure(new IntPtr(currentPtr), fileDescrType);
        currentPtr = currentPtr + fileDescSize;
      }
      Marshal.FreeHGlobal(message.Files);
    }

    private IntPtr AllocAttachments(out int fileCount)
    {
      fileCount = 0;
      if (_files == null)
      {
        return IntPtr.Zero;
      }
      // An empty list or more than 100 paths gives no attachments; 101 paths, for example, send
      // the mail with none.
      if ((_files.Count <= 0) || (_files.Count > 100))
      {
        return IntPtr.Zero;
      }
      Type fileDescrType = typeof (MapiFileDescriptor);
      int fileDescrSize = Marshal.SizeOf(fileDescrType);
      var fileDescrArrayPtr = Marshal.AllocHGlobal(_files.Count*fileDescrSize);
      // One descriptor object is reused, and each pass copies it into the next slot.
      var fileDesc = new MapiFileDescriptor {position = -1};
      int currentPtr = fileDescrArrayPtr.ToInt32();
      foreach (object o in _files)
      {
        var fileName = o as string;
        // name is the last part of the path (C:\x\a.jpg gives a.jpg) and path is the full string;
        // an entry that is not a string gives null for both.
        fileDesc.name = Path.GetFileName(fileName);
        fileDesc.path = fileName;
        // false because fresh AllocHGlobal memory holds no earlier structure to free.
        Marshal.StructureToPtr(fileDesc, new IntPtr(currentPtr), false);
        currentPtr = currentPtr + fileDescrSize;
      }
      fileCount = _files.Count;
      return fileDescrArrayPtr;
    }

    private static void LogErrorMapi(int errorCode)
    {
      string error = string.Empty;

      switch (errorCode)
      {
        case 1:
          break;
        case 2:
          break;
        case 3:
          break;
        case 4:
          break;
        case 5:
          break;
        case 6:
          break;
        case 7:
          break;
        case 8:
          break;
        case 9:
          break;
        case 10:
          break;
        case 11:
          break;
        case 12:
          break;
        case 13:
          break;
        case 14:
          break;
        case 15:
          break;
        case 16:
          break;
        case 17:
          break;
        case 18:
          break;
        case 19:
          break;
        case 20:
          break;
        case 21:
          break;
        case 22:
          break;
        case 23:
          break;
        case 24:
          break;
        case 25:
          break;
        case 26:
          break;
        case 998:
          break;
        case 999:
          break;
      }
    }

    public void ShowDialog()
    {
      //Requires a separate thread since the main thread would otherwise block on the MAPISendMail function.
      var thr = new Thread(ShowMail) {IsBackground = true};
      // The apartment must be set before Start. As a background thread, it does not keep the
      // process alive.
      thr.SetApartmentState(ApartmentState.STA);
      thr.Start();
      _manualResetEvent.WaitOne();
      _manualResetEvent.Reset();
    }

    #endregion

    #region Properties

    public string Subject
    {
      get { return _subject; }
      set { _subject = value; }
    }

    public string Body
    {
      get { return _body; }
      set { _body = value; }
    }

    public RecipientCollection Recipients
    {
      get { return _recipientCollection; }
    }

    public ArrayList Files
    {
      get { return _files; }
    }

    #endregion

    #region Nested type: MapiFileDescriptor

    /// <summary>
    /// Copied into the attachment array; field order must match the native file descriptor.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private class MapiFileDescriptor
    {
      public int reserved;
      public int flags;
      public int position;
      public string path;
      public string name;
      public IntPtr type = IntPtr.Zero;
    }

    #endregion
  }

  public class Recipient
  {
    #region Fields

    public string Address;
    public string DisplayName;
    /// <summary>
    /// Defaults to To when the constructor is given no type.
    /// </summary>
    public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To;

    #endregion

    #region · Constructors ·

    public Recipient(string address)
    {
      Address = address;
    }

    public Recipient(string address, string displayName)
    {
      Address = address;
      DisplayName = displayName;
    }

    public Recipient(string address, MapiMailMessage.RecipientType recipientType)
    {
      Address = address;
      RecipientType = recipientType;
    }

    public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
    {
      Address = address;
      DisplayName = displayName;
      RecipientType = recipientType;
    }

    #endregion

    #region · Methods ·

    internal MapiMailMessage.MapiHelperInterop.MapiRecipDesc GetInteropRepresentation()
    {
      var ret = new MapiMailMessage.MapiHelperInterop.MapiRecipDesc();
      // Without a display name, the address goes into Name and Address stays null. With one, Name
      // holds the display name and Address the address.
      if (DisplayName == null)
      {
        ret.Name = Address;
      }
      else
      {
        ret.Name = DisplayName;
        ret.Address = Address;
      }
      ret.RecipientClass = (int) RecipientType;
      return ret;
    }

    #endregion
  }

  /// <summary>
  /// A typed wrapper over CollectionBase; each Add overload builds a Recipient and adds it.
  /// </summary>
  public class RecipientCollection : CollectionBase
  {
    #region · Methods ·

    public void Add(Recipient value)
    {
      List.Add(value);
    }

    public void Add(string address)
    {
      Add(new Recipient(address));
    }

    public void Add(string address, string displayName)
    {
      Add(new Recipient(address, displayName));
    }

    public void Add(string address, MapiMailMessage.RecipientType recipientType)
    {
      Add(new Recipient(address, recipientType));
    }

    public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType)
    {
      Add(new Recipient(address, displayName, recipientType));
    }

    internal InteropRecipientCollection GetInteropRepresentation()
    {
      return new InteropRecipientCollection(this);
    }

    #endregion

    #region Nested type: InteropRecipientCollection

    /// <summary>
    /// Owns an unmanaged array of MapiRecipDesc built from the collection. It must be disposed to
    /// free the array and the strings inside it.
    /// </summary>
    internal struct InteropRecipientCollection : IDisposable
    {
      private int _count;
      private IntPtr _handle;

      public InteropRecipientCollection(RecipientCollection outer)
      {
        _count = outer.Count;
        // No recipients gives a zero handle, which Dispose skips.
        if (_count == 0)
        {
          _handle = IntPtr.Zero;
        }
        else
        {
          int structSize = Marshal.SizeOf(typeof (MapiMailMessage.MapiHelperInterop.MapiRecipDesc));
          _handle = Marshal.AllocHGlobal(_count*structSize);
          IntPtr ptr = _handle;
          foreach (Recipient recip in outer)
          {
            MapiMailMessage.MapiHelperInterop.MapiRecipDesc interop = recip.GetInteropRepresentation();
            Marshal.StructureToPtr(interop, ptr, false);
            // Structures are packed back to back, one structure size apart, matching the walk in
            // Dispose.
            ptr = (IntPtr) ((int) ptr + structSize);
          }
        }
      }

      public IntPtr Handle
      {
        get { return _handle; }
      }

      public void Dispose()
      {
        if (_handle == IntPtr.Zero)
        {
          return;
        }
        Type structType = typeof (MapiMailMessage.MapiHelperInterop.MapiRecipDesc);
        int structSize = Marshal.SizeOf(structType);
        IntPtr ptr = _handle;
        for (int i = 0; i < _count; i++)
        {
          Marshal.DestroyStructure(ptr, structType);
          ptr = (IntPtr) ((int) ptr + structSize);
        }

        Marshal.FreeHGlobal(_handle);
        // Reset so that a second Dispose on this value returns at once.
        _handle = IntPtr.Zero;
        _count = 0;
      }
    }

    #endregion

    #region Properties

    public Recipient this[int index]
    {
      // Entries come only from the Add overloads, so the cast holds; an index out of range throws.
      get { return (Recipient) List[index]; }
    }

    #endregion
  }
}
