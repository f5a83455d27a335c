using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Sector.Registry.Models {

  /// <summary>
  /// Provides helper functionality for a set of numeric dimensions. This class must be derived from to provide
  /// the set of values which is then hashed and returns as a comparison metric with the downstream object.
  /// </summary>
  public class BasePartDimension {

    private string _hash;

    /// <summary>
    /// Hash value of the base reference for comparisons.
    /// </summary>
    public string Hash {
      get {
        // The hash is computed once and cached, so later changes to DataForHash are not reflected.
        if (string.IsNullOrEmpty(_hash)) {
          _hash = CalcHash();
        }
        return _hash;
      }
    }

    /// <summary>
    /// String representation of the data for hashing.
    /// </summary>
    protected virtual string DataForHash { get; }

    /// <summary>
    /// Creates a SHA1 hash of the base dimension
    /// </summary>
    public string CalcHash() {
      // Upper-casing makes the hash case-insensitive, so "10x20" and "10X20" match.
      string dimText = DataForHash.ToUpper();
      using (SHA1Managed sha1 = new SHA1Managed()) {
        // A SHA1 digest is 20 bytes, giving a 28-character Base64 string.
        string hash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(dimText)));
        return hash;
      }
    }


    /// <summary>
    /// Compares the based part dimensions.
    /// </summary>
    /// <param name="dimension">Other Dimension</param>
    /// <returns>Returns the whether the current object's dimension is same as another's</returns>
    public virtual bool IsEqualDimension(BasePartDimension dimension) {
      // This compares the computed hashes, so distinct objects with equal dimension data are equal.
      return dimension != null && Hash == dimension.Hash;
    }
  }

}
