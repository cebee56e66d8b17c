/*
 * Keeps a list of Bot parts and a number; Init only creates the empty list.
 */
using System.Collections.Generic;
using UnityEngine;

public class BotControl : MonoBehaviour
{
    public List<Bot> part_list;
    public int num;

    public void Init()
    {
        part_list = new List<Bot>();
    }

    void Update()
    {
         
    }
}
