/*
 * Tree node carrying a name, a parent link, an integer G and an Assembly; Refs is created empty in
 * the constructor and has a private setter, so callers add to it but cannot replace it.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;
using Northwoods.Go;
using SCFBaseLib;
using SCFBaseLib.Services;

namespace SmartClient
{
    class treenode
    {

        public string Name { get; set; }

        public List<treenode> Refs { get; private set; }
        public treenode Parent { get; set; }
        public int G { get; set; }
        public Assembly Asse { get; set; }
        
        public treenode()
        {
            Refs = new List<treenode>();


        }
        
    }
}
