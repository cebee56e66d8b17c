/*
 * Object pool keyed by T, where each key maps to nodes pairing a GameObject with an in-use flag.
 * GetItem hands out the first free object for a key and marks it used, and ReturnInPull frees it
 * again; neither touches the GameObject's own active state. Unknown keys give null from GetItems
 * and GetItem, and GetItem also gives null when every item is in use. Count is the number of keys,
 * not items.
 */
using UnityEngine;
using System.Collections.Generic;

public class HashPull<T>
{

    private class Node
    {
        GameObject item;
        bool isActive;

        public Node(GameObject i)
        {
            item = i;
            isActive = false;
        }

        public bool Active
        {
            get
            {
                return isActive;
            }
            set
            {
                isActive = value;
            }
        }

        public GameObject Item
        {
            get
            {
                return item;
            }
        }
    }

    private Dictionary<T, List<Node>> hash;

    public HashPull()
    {
        hash = new Dictionary<T, List<Node>>();
    }
    
    /// <summary>
    /// Duplicates are not checked, so adding the same object twice creates two nodes.
    /// </summary>
    public void Add(T key, GameObject item)
    {
        if (!hash.ContainsKey(key))
        {
            hash.Add(key, new List<Node>());
        }
        hash[key].Add(new Node(item));
    }

    public void Add(T key, GameObject item, bool activ)
    {
        if (!hash.ContainsKey(key))
        {
            hash.Add(key, new List<Node>());
        }
        hash[key].Add(new Node(item) { Active = activ });
    }

    public List<GameObject> GetItems(T key)
    {
        if (hash.ContainsKey(key))
        {
            List<GameObject> items = new List<GameObject>();
            foreach (Node node in hash[key])
            {
                items.Add(node.Item);
            }
            return items;
        }
        return null;
    }

    public GameObject GetItem(T key)
    {
        if(hash.ContainsKey(key)) 
        {
            foreach(Node node in hash[key])
            {
                if(!node.Active)
                {                    
                    node.Active = true;
                    return node.Item;
                }
                    
            }            
        }
        return null;
    }

    /// <summary>
    /// Frees every node holding data, so duplicates are all released; an unknown key or object is
    /// ignored.
    /// </summary>
    public void ReturnInPull(T key, GameObject data)
    {
        if (hash.ContainsKey(key))
        {
            foreach (Node node in hash[key])
            {
                if(node.Item == data)
                    node.Active = false;
            }
        }
    }

    public int Count { get { return hash.Count; } }
}
