using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frame-driven queue of timed actions. An action gets the frame's delta time and returns true once
/// it has finished; it is not called again after that. The queue runs its nodes one after another:
/// the next node starts on the frame after the previous node and everything attached after it have
/// finished.
/// </summary>
public class ActionQueue
{
    /// <summary>
    /// The actions of one node run together. The nodes attached to it start, side by side, on the
    /// frame after all of its actions have finished. A node without actions starts them at once.
    /// </summary>
    public class Node
    {
        List<Func<float, bool>> actions = new List<Func<float, bool>>();
        List<Node> nextNodes = new List<Node>();

        public Node PushAction(Func<float, bool> action)
        {
            actions.Add(action);
            return this;
        }

        public void Attacth2SelfNextNode(Node node)
        {
            nextNodes.Add(node);
        }

        public Node Attacth2SelfNextNodeReturnNext(Node node)
        {
            nextNodes.Add(node);
            return node;
        }

        /// <summary>
        /// Runs one step; true once this node and every node after it have finished. done counts
        /// the actions and nodes that finished in this step.
        /// </summary>
        internal bool Update(float deltaTime, ref int done)
        {
            if (actions.Count != 0)
            {
                for (int i = 0; i < actions.Count; i++)
                {
                    if (actions[i](deltaTime))
                    {
                        actions.RemoveAt(i--);
                        done++;
                    }
                }
                return actions.Count == 0 && nextNodes.Count == 0;
            }
            for (int i = 0; i < nextNodes.Count; i++)
            {
                if (nextNodes[i].Update(deltaTime, ref done))
                {
                    nextNodes.RemoveAt(i--);
                    done++;
                }
            }
            return nextNodes.Count == 0;
        }
    }

    List<Node> nodes = new List<Node>();

    public bool finished
    {
        get { return nodes.Count == 0; }
    }

    public Node PushAction(Func<float, bool> action)
    {
        return PushNode(new Node().PushAction(action));
    }

    public Node PushNode(Node node)
    {
        nodes.Add(node);
        return node;
    }

    public void Update()
    {
        int done = 0;
        Step(Time.deltaTime, ref done);
    }

    /// <summary>
    /// Feeds the time to the queue step after step, as long as something finishes, so timed actions
    /// complete at once. It stops at an action that waits for something other than time.
    /// </summary>
    public void PushTime(float time)
    {
        int done = 1;
        while (done != 0 && nodes.Count != 0)
        {
            done = 0;
            Step(time, ref done);
        }
    }

    void Step(float deltaTime, ref int done)
    {
        if (nodes.Count != 0 && nodes[0].Update(deltaTime, ref done))
        {
            nodes.RemoveAt(0);
            done++;
        }
    }
}
