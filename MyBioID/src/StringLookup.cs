using System;

internal static partial class StringLookup{
  /// <summary>
  /// Who first touched the class; the static constructor sets one of these.
  /// </summary>
  [Flags]
  internal enum CallerCheck{
    FromRuntime = 1,
    NoCaller = 2,
    ForeignAssembly = 4,
    OwnAssembly = 8
  }

  /// <summary>
  /// The product's hidden texts. Their table is not part of this repository, so each key is
  /// given back as its own text, kept in the cache.
  /// </summary>
  internal static string GetString(int key){
    lock (cache){
      string text = cache.Lookup(key);
      if (text==null){
        text = key.ToString();
        cache.Insert(key,text);
      }
      return text;
    }
  }
}
