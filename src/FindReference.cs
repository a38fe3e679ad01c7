/*
 * FindReferencesTo returns null for every input, so callers must handle a null list.
 */
using UnityEngine;
using System.Collections.Generic;

public class FindReference {

   public static List<Object> FindReferencesTo (Object to, bool includePrefabs = false) {
      return null;
   }
}
