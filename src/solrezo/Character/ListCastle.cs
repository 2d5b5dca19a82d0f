/*
 * Wraps a list of CastleModel entries, which starts empty rather than null.
 */
using solrezo;
using solrezo.model;
using UnityEngine;
using System.Collections.Generic;

namespace solrezo.Character
{
    [SelectionBase]
    public class ListCastle
    {
        public List<CastleModel> listCastle = new List<CastleModel>();
    }
}
