/*
 * What the package's pages call: frame.html calls Load, Initialize and Terminate, each slide page
 * calls Initialize and Terminate, and its navigation images PreviousSCO and ContinueSCO.
 */
var initialized = false;

function Load()
{
    getAPI();
}

function Initialize()
{
    if (!initialized && doInitialize())
    {
        initialized = true;
        doSetValue("cmi.completion_status", "completed");
    }
}

function Terminate()
{
    if (initialized)
    {
        initialized = false;
        doTerminate();
    }
}

function PreviousSCO()
{
    doSetValue("adl.nav.request", "previous");
    Terminate();
}

function ContinueSCO()
{
    doSetValue("adl.nav.request", "continue");
    Terminate();
}
