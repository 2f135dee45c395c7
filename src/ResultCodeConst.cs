namespace SOLNEDEX
{
    /// <summary>
    /// Result codes returned by the device API; Success is 1, and the errors are grouped by leading
    /// digit: 1 parameters, 2 request, 3 data, 5 business or user, 6 system.
    /// </summary>
    public class ResultCodeConst
    {
        /// <summary>
        /// 成功
        /// </summary>
        public const int Success = 1;

        /// <summary>
        /// 参数验证 错误 失败
        /// </summary>
        public const int ParamsVerifyFailure = 10000;

        /// <summary>
        /// 参数 空或者为空 错误
        /// </summary>
        public const int ParamsIsNullOrEmpty = 10001;

        /// <summary>
        /// 请求参数不完整
        /// </summary>
        public const int ParamsNotComplete = 10002;

        /// <summary>
        /// 请求参数类型错误
        /// </summary>
        public const int ParamsTypeError = 10003;

        /// <summary>
        /// 请求参数无效
        /// </summary>
        public const int ParamsIsInvalid = 10004;

        /// <summary>
        /// 请求错误
        /// </summary>
        public const int RequestFailure = 20000;

        /// <summary>
        /// 请求拒绝/禁止请求
        /// </summary>
        public const int RequestForbidden = 20001;

        /// <summary>
        /// 请求超时
        /// </summary>
        public const int RequestTimeOut = 20002;

        /// <summary>
        /// 请求失败 出错
        /// </summary>
        public const int RequestError = 20003;

        /// <summary>
        /// 请求重复
        /// </summary>
        public const int RequestRepeat = 20004;

        /// <summary>
        /// 请求中断
        /// </summary>
        public const int RequestBreak = 20005;

        /// <summary>
        /// 数据已存在
        /// </summary>
        public const int DataAlreadyExisted = 30001;

        /// <summary>
        /// 数据不存在
        /// </summary>
        public const int DataNotFound = 30002;

        /// <summary>
        /// 数据异常/数据错误
        /// </summary>
        public const int DataError = 30003;

        /// <summary>
        /// 菜鸟渠道ID异常/菜鸟渠道ID错误
        /// </summary>
        public const int YTOSchemeIdError = 30004;


        /// <summary>
        /// 业务错误/服务异常
        /// </summary>
        public const int BusinessError = 50001;

        /// <summary>
        /// 没有操作该业务的权限/无权限操作
        /// </summary>
        public const int BusinessNoPermission = 50002;



        /// <summary>
        /// 用户账户异常，不存在您登录的用户账户信息
        /// </summary>
        public const int UserNotExist = 51001;

        /// <summary>
        /// 用户未登录
        /// </summary>
        public const int UserNotLogin = 51002;

        /// <summary>
        /// 用户账户异常
        /// </summary>
        public const int UserAccountError = 51003;

        /// <summary>
        /// 用户账号已被禁用，不能登录，请联系管理员
        /// </summary>
        public const int UserAccountForbidden = 51004;

        /// <summary>
        /// 用户已存在
        /// </summary>
        public const int UserAlreadyExist = 51005;

        /// <summary>
        /// 系统错误或服务异常
        /// </summary>
        public const int SystemError = 60001;


        /// <summary>
        /// 系统错误
        /// </summary>
        public const int SystemExcption = 60002;

        /// <summary>
        /// Mysql错误
        /// </summary>
        public const int MysqlExcption = 60003;

        /// <summary>
        /// Redis错误
        /// </summary>
        public const int RedisExcption = 60004;
    }
}
