/*
 * Holds a list of treasure definitions, empty by default, as a single object.
 */
using System.Collections.Generic;
using solrezo;
using solrezo.model;
using UnityEngine;

namespace solrezo.model
{
    [SelectionBase]
    public class ListTreaSureModelSave
    {
        public List<TreaSureModel> listTreaSureModel = new List<TreaSureModel>();
    }
}
