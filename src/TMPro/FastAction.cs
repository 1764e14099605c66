/*
 * Keeps a set of callbacks that run in the order they were added. A linked list holds that order,
 * and a dictionary maps each delegate to its list node. Add ignores a delegate that is already
 * present, Remove unlinks a delegate through its node without scanning the list, and Call walks
 * the list and invokes each callback. The three classes differ only in how many arguments Call
 * passes to every callback.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TMPro
{
    public class FastAction
    {
        private LinkedList<System.Action> delegates = new LinkedList<System.Action>();

        /// <summary>
        /// The key is the delegate itself, so delegate equality (the same method on the same
        /// target) decides what counts as a duplicate. Each entry's node stays in delegates until
        /// Remove deletes both together.
        /// </summary>
        private Dictionary<System.Action, LinkedListNode<System.Action>> lookup = new Dictionary<System.Action, LinkedListNode<System.Action>>();

        public void Add(System.Action rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            else
                lookup[rhs] = delegates.AddLast(rhs);
        }

        /// <summary>
        /// Removing a delegate that was never added, or was already removed, does nothing.
        /// </summary>
        public void Remove(System.Action rhs)
        {
            LinkedListNode<System.Action> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call()
        {
            // A callback appended by Add during Call runs in the same pass only if the loop has
            // not already read a null Next from the old last node.
            var node = delegates.First;
            // Next is read before the callback runs, so a callback that removes its own node (whose
            // Next then becomes null) does not end the loop early.
            while (node != null)
            {
                var next = node.Next;
                node.Value();
                node = next;
            }
        }
    }

    public class FastAction<A>
    {
        private LinkedList<System.Action<A>> delegates = new LinkedList<System.Action<A>>();

        private Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>> lookup = new Dictionary<System.Action<A>, LinkedListNode<System.Action<A>>>();

        public void Add(System.Action<A> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            else
                lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A> rhs)
        {
            LinkedListNode<System.Action<A>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a)
        {
            var node = delegates.First;
            // Uses the same traversal as the parameterless Call and passes a to every callback.
            while (node != null)
            {
                var next = node.Next;
                node.Value(a);
                node = next;
            }
        }
    }

    public class FastAction<A, B>
    {
        private LinkedList<System.Action<A, B>> delegates = new LinkedList<System.Action<A, B>>();

        private Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>> lookup = new Dictionary<System.Action<A, B>, LinkedListNode<System.Action<A, B>>>();

        public void Add(System.Action<A, B> rhs)
        {
            if (lookup.ContainsKey(rhs))
                return;
            else
                lookup[rhs] = delegates.AddLast(rhs);
        }

        public void Remove(System.Action<A, B> rhs)
        {
            LinkedListNode<System.Action<A, B>> node;
            if (lookup.TryGetValue(rhs, out node))
            {
                lookup.Remove(rhs);
                delegates.Remove(node);
            }
        }

        public void Call(A a, B b)
        {
            var node = delegates.First;
            while (node != null)
            {
                var next = node.Next;
                node.Value(a, b);
                node = next;
            }
        }
    }
}
