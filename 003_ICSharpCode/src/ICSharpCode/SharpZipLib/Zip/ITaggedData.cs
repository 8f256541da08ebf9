namespace ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// Defines the contract for tagged data within a <see cref="ZipExtraData">ZipExtraData instance</see>.
/// </summary>
/// <remarks>
/// Tagged data is passed <see cref="ZipExtraData.AddEntry">to ZipExtraData.AddEntry</see>.
/// </remarks>
/// <example>
/// <code lang="C#">
/// public class RawTaggedData : ITaggedData
/// {
///   public RawTaggedData(short tag)
///	  {
///		_tag = tag;
///	  }
///
///	  #region ITaggedData Members
///
///	  public short TagID {
///		get { return _tag; }
///		set { _tag = value; }
///	  }
///
///   public void SetData(byte[] row, int offset, int length)
///   {
///     _data = new byte[length];
///     Array.Copy(row, offset, _data, 0, length);
///   }
///
///	  public byte[] GetData()
///	  {
///		return _data;
///	  }
///
///	  #endregion
///
///	  byte[] _data;
///	  short _tag;
///	}
/// </code>
/// </example>
public interface ITaggedData
{
    /// <summary>
    /// Get the ID for this tagged data value.
    /// </summary>
    short TagID { get; }

    /// <summary>
    /// Set the contents of this instance from the data passed.
    /// </summary>
    /// <param name="data">The data to extract contents from.</param>
    /// <param name="offset">The offset to begin extracting data from.</param>
    /// <param name="count">The number of bytes to extract.</param>
    void SetData(byte[] data, int offset, int count);

    /// <summary>
    /// Get the data representing this instance.
    /// </summary>
    /// <returns>Returns the data for this instance.</returns>
    byte[] GetData();
}
