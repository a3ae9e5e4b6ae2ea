/*
 * Callback that receives a web service result as one string.
 */
using Zenmevel.Universal;

    public delegate void ZenmevelHandleWebServiceResultDelegate( string ResultData );
