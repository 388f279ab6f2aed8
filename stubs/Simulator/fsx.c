/* Stand-in for the flight simulator process (fsx.exe): it only runs until it is stopped, so that
   the plugin, and the SimConnect and FSUIPC stand-ins, find a process named fsx. The simulator's
   variables come from the file that stubs/Simulator/SimVariables.cs reads. */
#include <stdio.h>
#include <unistd.h>

int main(void)
{
    printf("Simulator stand-in running (pid %d); stop it to end the flight.\n", (int)getpid());
    fflush(stdout);
    for (;;)
        pause();
    return 0;
}
