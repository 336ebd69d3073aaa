/*
 * Wraps a delegate as an ICommand so that Execute runs it. Subclasses can override Execute.
 */
using System;

namespace CthulhuRealmsCore
{
    class Command : ICommand
    {
        private readonly Action command;
        public Command(Action command)
        {
            this.command = command;
        }
        
        public virtual void Execute()
        {
            command();
        }
    }
}
