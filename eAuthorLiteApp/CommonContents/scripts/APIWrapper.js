/*
 * SCORM 2004 run-time API: finds the learning system's API_1484_11 object in this window's
 * parents or in its opener's, and calls it.
 */
var apiHandle = null;

function findAPI(win)
{
    var tries = 0;
    while (win.API_1484_11 == null && win.parent != null && win.parent != win && tries < 10)
    {
        tries++;
        win = win.parent;
    }
    return win.API_1484_11;
}

function getAPI()
{
    if (apiHandle == null)
    {
        apiHandle = findAPI(window);
        if (apiHandle == null && window.opener != null)
            apiHandle = findAPI(window.opener);
    }
    return apiHandle;
}

function doInitialize()
{
    var api = getAPI();
    return api != null && String(api.Initialize("")) == "true";
}

function doSetValue(name, value)
{
    var api = getAPI();
    return api != null && String(api.SetValue(name, value)) == "true";
}

function doTerminate()
{
    var api = getAPI();
    if (api == null)
        return false;
    api.Commit("");
    return String(api.Terminate("")) == "true";
}
