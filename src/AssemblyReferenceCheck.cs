/*
 * Walks the reference graph of every assembly in the current AppDomain, loading each reference
 * with Assembly.Load and printing load failures to the console. loadAssemblies walks depth-first
 * from a stack of roots and keeps a parent chain in treenode objects, printing the chain when a
 * RenleRix-named assembly reappears among its own ancestors. loadAssemblies1 builds a flat list of
 * named nodes under a lock. Both methods share _loadedAssemblies, keyed by full name, so an
 * assembly recorded by one walk is not loaded again by the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Threading;
using System.Reflection;

namespace SmartClient
{
    class AssemblyReferenceCheck
    {
        /// <summary>
        /// Set only by loadAssemblies1, which is also the only method that reads it.
        /// </summary>
        private static bool _assembliesLoaded = false;
        private static Hashtable _loadedAssemblies = new Hashtable();
        private static Mutex _mutex = new Mutex();

        static Stack<Assembly> assStack = new Stack<Assembly>();
        public static void loadAssemblies()
        {
            Assembly[] rootAssArray = AppDomain.CurrentDomain.GetAssemblies();

            foreach (Assembly ass in rootAssArray)
                assStack.Push(ass);

            while(assStack.Count > 0)
            {
                Assembly tempAss = assStack.Pop();
                treenode node = new treenode();
                node.Asse = tempAss;
                node.Parent = null;
                // A root is marked before its references are walked, so a reference back to it is
                // not expanded again, while every popped root is still expanded itself.
                _loadedAssemblies[tempAss.FullName] = tempAss;

                LoadAss(node);
            }
            Console.WriteLine("Done");
        }
        private static void LoadAss(treenode node)
        {
            AssemblyName[] childAssArray = node.Asse.GetReferencedAssemblies();
            foreach (AssemblyName an in childAssArray)
            {
                try
                {
                    Assembly tempChildAss = Assembly.Load(an);
                    treenode tempNode = new treenode();
                    tempNode.Asse = tempChildAss;
                    tempNode.Parent = node;

                    treenode tempP = tempNode;
                    bool hasCircleRef = false;
                    // The parent chain is walked only for assemblies whose full name starts with
                    // "RenleRix"; for every other name the loop never runs and no cycle is
                    // reported.
                    while (tempNode.Asse.FullName.StartsWith("RenleRix"))
                    {
                        if (tempP.Parent == null)
                            break;
                        // This compares Assembly references; for a chain A->B->A the first step
                        // checks B and the second finds A.
                        if (tempP.Parent.Asse == tempNode.Asse)
                        {
                            hasCircleRef = true;
                            break;
                        }
                        tempP = tempP.Parent;
                    }
                    if (hasCircleRef)
                    {
                        tempP = tempNode;
                        StringBuilder sb = new StringBuilder();
                        while (tempP != null)
                        {
                            // This prints from the new node up to the root, using only the simple
                            // name before the first comma, as in "A->B->A->".
                            sb.AppendFormat("{0}->", tempP.Asse.FullName.Split(new char[] { ',' })[0]);
                            tempP = tempP.Parent;
                        }
                        Console.WriteLine(sb.ToString());
                    }
                    // This check ends the recursion, because an assembly already in the table is
                    // not walked again.
                    if (!_loadedAssemblies.Contains(tempChildAss.FullName))
                    {
                        _loadedAssemblies[tempChildAss.FullName] = tempChildAss;
                        LoadAss(tempNode);
                    }
                }
                catch(Exception ex)
                {
                    // A failed load is printed and the loop moves on to the next reference.
                    Console.WriteLine("DLL:{0} EXP:{1}", an.FullName, ex.ToString());
                }
            }
        }

        static List<treenode> _nodes = new List<treenode>();
        public static void loadAssemblies1()
        {
            // Concurrent callers wait here, and because the flag is set only after a full pass,
            // later calls return at once.
            lock (_mutex)
            {
                if (!_assembliesLoaded)
                {
                    Assembly[] rootAssArray = AppDomain.CurrentDomain.GetAssemblies();

                    // All roots are registered first, so that a reference to another root finds
                    // its node and is not loaded again.
                    foreach (Assembly ass in rootAssArray)
                    {
                        _loadedAssemblies[ass.FullName] = ass;
                        _nodes.Add(new treenode() { Name = ass.FullName });
                    }

                    foreach (Assembly ass in rootAssArray)
                    {
                        loadReferencedAssemblies(ass);
                    }

                    _assembliesLoaded = true;
                }
            }
        }
        private static void loadReferencedAssemblies(Assembly a)
        {
            // Roots get nodes in loadAssemblies1, and each recursed assembly gets one before the
            // recursive call. SingleOrDefault throws if two nodes share this name.
            treenode pnode = _nodes.SingleOrDefault(p => p.Name == a.FullName);
            AssemblyName[] refAssemblies = a.GetReferencedAssemblies();
            foreach (AssemblyName an in refAssemblies)
            {
                treenode tt = new treenode() { Name = an.FullName, Parent = pnode };
                pnode.Refs.Add(tt);
                // A name that already has a node stays only in the parent's Refs, and _nodes gets
                // no second node for it here.
                if (_nodes.Any(p => p.Name == tt.Name))
                {
                    StringBuilder sb = new StringBuilder();
                    treenode t = tt.Parent;
                    treenode c = tt;
                    sb.AppendFormat("{0}<-{1}", c.Name, t.Name);
                    while (t != null)
                    {
                        c = t;
                        t = t.Parent;
                    }
                }
                else
                    _nodes.Add(tt);
                // Checked by the requested reference name; the table holds both the requested and
                // the loaded FullName, and a redirected version gets a node under its loaded name.
                if (!_loadedAssemblies.Contains(an.FullName))
                {
                    try
                    {
                        Assembly ass = Assembly.Load(an);
                        _loadedAssemblies[an.FullName] = ass;
                        if (!_nodes.Any(p => p.Name == ass.FullName))
                            _nodes.Add(new treenode() { Name = ass.FullName, Parent = pnode });
                        _loadedAssemblies[ass.FullName] = ass;
                        loadReferencedAssemblies(ass);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("DLL:{0} EXP:{1}", an.FullName, ex.ToString());
                    }
                }
            }
        }

        
    }
}
