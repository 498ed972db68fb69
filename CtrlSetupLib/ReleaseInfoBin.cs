namespace CtrlSetupLib
{
    public partial class ReleaseInfoBin
    {
        private ResultCode UpdateInfo(in RELEASE_INFO info)
        {
            // A null cVersion goes to the format check as an empty string. On rejection, _info is
            // left unchanged.
            string ver = info.cVersion ?? "";
            if (!CommonFunc.VerifyVersionFormat(ver))
            {
                return ResultCode.E_Format;
            }
            _info.version = CommonFunc.VersionFromString(ver);
            _info.establishedDate = CommonFunc.FromSpelTime(info.establishedDate);
            // Any nonzero value counts as licence-free.
            _info.licenseFree = (info.licenseFree != 0);

            return ResultCode.OK;
        }
    }
}
