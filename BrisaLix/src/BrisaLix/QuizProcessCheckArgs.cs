/*
 * Defines event arguments that carry one settable integer to event handlers.
 */
using System;

namespace BrisaLix
{
    public class QuizProcessCheckArgs : EventArgs
    {
        public int ProcessCurrentValue { get; set; }
    }
}
