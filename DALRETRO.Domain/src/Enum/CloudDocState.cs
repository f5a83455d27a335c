/*
 * Cloud document states; Normal is 0 and the rest count up from 1.
 */
using System;

namespace DALRETRO.Domain.Enum
{
    public enum CloudDocState
    {
        Normal = 0,
        Trash,
        BodyDeleted,
        Processed,
        Debited,
    }
   
}
