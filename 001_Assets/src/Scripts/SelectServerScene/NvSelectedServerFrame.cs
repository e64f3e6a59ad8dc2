/*
 * Marks a server frame variant that adds nothing to NvServerFrame's behavior.
 */
using UnityEngine;

public class NvSelectedServerFrame : NvServerFrame
{
    
}
