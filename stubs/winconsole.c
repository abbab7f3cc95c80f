/* Stand-in for the two Windows calls of clsFunctions.cs (User32.dll ShowWindow, kernel32.dll
   GetConsoleWindow) on machines without them; src/App.config maps both DLLs here on non-Windows.
   There is no console window to hide here: GetConsoleWindow returns 0, ShowWindow does nothing. */
int GetConsoleWindow(void) { return 0; }
int ShowWindow(int handle, int showState) { return 0; }
