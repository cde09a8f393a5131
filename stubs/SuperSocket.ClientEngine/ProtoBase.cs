// Stand-in for SuperSocket.ProtoBase (no registry serves it for net48): a small working package
// framing layer with only the members MIVOVEX.SokCall calls (ReceiveFilter.cs, PriSocketSDK.cs):
// a filter that cuts received bytes at a terminator and hands each whole package, terminator
// included, to ResolvePackage. Written from its callers; EasyClient.cs beside it drives it.
using System;
using System.Text;

namespace SuperSocket.ProtoBase
{
    /// <summary>
    /// 数据包
    /// </summary>
    public interface IPackageInfo
    {
    }

    /// <summary>
    /// 一个完整数据包的字节（包含结束符）
    /// </summary>
    public interface IBufferStream
    {
        long Length { get; }

        string ReadString(int length, Encoding encoding);
    }

    /// <summary>
    /// 接收过滤器：从已收到的字节开头切出一个数据包
    /// </summary>
    public interface IReceiveFilter<TPackageInfo> where TPackageInfo : IPackageInfo
    {
        /// <summary>
        /// Returns the first whole package in data[0..length) and the bytes it used, or null and 0
        /// while the package is still incomplete.
        /// </summary>
        TPackageInfo Filter(byte[] data, int length, out int consumed);
    }

    /// <summary>
    /// 字符串数据包
    /// </summary>
    public class StringPackageInfo : IPackageInfo
    {
        public StringPackageInfo(string key, string body, string[] parameters)
        {
            Key = key;
        }

        public string Key { get; private set; }
    }

    /// <summary>
    /// 按结束符分包的过滤器
    /// </summary>
    public abstract class TerminatorReceiveFilter<TPackageInfo> : IReceiveFilter<TPackageInfo> where TPackageInfo : IPackageInfo
    {
        private readonly byte[] _terminator;

        protected TerminatorReceiveFilter(byte[] terminator)
        {
            _terminator = terminator;
        }

        public abstract TPackageInfo ResolvePackage(IBufferStream bufferStream);

        public TPackageInfo Filter(byte[] data, int length, out int consumed)
        {
            consumed = 0;
            for (int i = 0; i + _terminator.Length <= length; i++)
            {
                int j = 0;
                while (j < _terminator.Length && data[i + j] == _terminator[j]) j++;
                if (j < _terminator.Length) continue;
                consumed = i + _terminator.Length;
                return ResolvePackage(new BufferStream(data, consumed));
            }
            return default(TPackageInfo);
        }

        private class BufferStream : IBufferStream
        {
            private readonly byte[] _data;
            private int _position;

            public BufferStream(byte[] data, int length)
            {
                _data = data;
                Length = length;
            }

            public long Length { get; private set; }

            public string ReadString(int length, Encoding encoding)
            {
                var text = encoding.GetString(_data, _position, length);
                _position += length;
                return text;
            }
        }
    }
}
