using System.Reflection;

public class LicenseData
{
    public class PointerConverter
    {
        private string sourceName;
        private string targetName;

        /// <summary>
        /// Wrapping a raw pointer in System.Reflection.Pointer lets it pass through object-typed
        /// slots such as reflection arguments.
        /// </summary>
        public unsafe static object BoxPointer(void* pointer)
        {
            return Pointer.Box(pointer, typeof(void*));
        }

        public unsafe static void* UnboxPointer(object boxed)
        {
            return Pointer.Unbox(boxed);
        }
    }

    public class NamedConverter : PointerConverter
    {
        private string name;
    }

    private readonly byte[] key;
    private byte[] buffer;
    private readonly object syncRoot;
    private LicenseStatus status;
    private long ticks;
    private readonly int length;
    private int position;
    private uint checksum;
}
