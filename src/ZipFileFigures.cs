// The archive figures that Open shows (File Size, End of Central Dir, End of Zip64 Dir, Central
// Dir Size): extension methods on SharpZipLib's ZipFile that read the archive file by the ZIP format.
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace LookAtAppVFile
{
    public static class ZipFileFigures
    {
        /// <summary>
        /// The archive's length in bytes.
        /// </summary>
        public static long Get_OverallFileSize(this ZipFile zipFile)
        {
            return new FileInfo(zipFile.Name).Length;
        }

        /// <summary>
        /// The offset of the end-of-central-directory record, searched for back from the end of the
        /// file, as an archive comment of up to 65535 bytes may follow its 22 bytes.
        /// </summary>
        public static long Get_LocatedEndOfCentralDir(this ZipFile zipFile)
        {
            long size = zipFile.Get_OverallFileSize();
            int tail = (int)Math.Min(size, ZipConstants.EndOfCentralRecordBaseSize + 65535);
            byte[] buf = ReadBytes(zipFile, size - tail, tail);
            for (int inx = tail - ZipConstants.EndOfCentralRecordBaseSize; inx >= 0; inx--)
                if (BitConverter.ToUInt32(buf, inx) == ZipConstants.EndOfCentralDirectorySignature)
                    return size - tail + inx;
            return -1;
        }

        /// <summary>
        /// The offset of the Zip64 end-of-central-directory record, as the Zip64 locator in the 20
        /// bytes just before the end record gives it; -1 when the archive has no locator.
        /// </summary>
        public static long Get_LocatedEndOf64bitCentralDir(this ZipFile zipFile)
        {
            long eocd = zipFile.Get_LocatedEndOfCentralDir();
            if (eocd < ZipConstants.Zip64EndOfCentralDirectoryLocatorSize)
                return -1;
            byte[] locator = ReadBytes(zipFile, eocd - ZipConstants.Zip64EndOfCentralDirectoryLocatorSize, ZipConstants.Zip64EndOfCentralDirectoryLocatorSize);
            if (BitConverter.ToUInt32(locator, 0) != ZipConstants.Zip64CentralDirLocatorSignature)
                return -1;
            return (long)BitConverter.ToUInt64(locator, 8);
        }

        /// <summary>
        /// The central directory's size in bytes, from the end record, or from the Zip64 record
        /// where the end record holds 0xFFFFFFFF.
        /// </summary>
        public static long Get_CentralDirSize(this ZipFile zipFile)
        {
            uint size = BitConverter.ToUInt32(ReadBytes(zipFile, zipFile.Get_LocatedEndOfCentralDir() + 12, 4), 0);
            if (size != 0xFFFFFFFF)
                return size;
            return (long)BitConverter.ToUInt64(ReadBytes(zipFile, zipFile.Get_LocatedEndOf64bitCentralDir() + 40, 8), 0);
        }

        private static byte[] ReadBytes(ZipFile zipFile, long offset, int count)
        {
            byte[] buf = new byte[count];
            using (FileStream fs = File.OpenRead(zipFile.Name))
            {
                fs.Seek(offset, SeekOrigin.Begin);
                fs.ReadExactly(buf, 0, count);
            }
            return buf;
        }
    }
}
