using System;


namespace CommonUtility
{
    /// <summary>
    /// 定义
    /// </summary>
    public class Define
    {
        /// <summary>
        /// The accessory class
        /// </summary>
        public const string AccessoryClass = "Accessory";
        /// <summary>
        /// The ADMIN
        /// </summary>
        public const string ADMIN = "ADMIN";
        /// <summary>
        /// The ALL
        /// </summary>
        public const string ALL = "ALL";

        /// <summary>
        /// The all image
        /// </summary>
        public const string AllImage = @"/HRExtend/App_Themes/Standard/Images/Tree/all.gif";

        /// <summary>
        /// The default date time
        /// </summary>
        public static readonly DateTime DefaultDateTime = new DateTime(1900, 1, 1, 0, 0, 0);

        /// <summary>
        /// The default num
        /// </summary>
        public static readonly int DefaultNum = 0;
        /// <summary>
        /// The default string
        /// </summary>
        public static readonly string DefaultString = string.Empty;
        /// <summary>
        /// The total code
        /// </summary>
        public static readonly string TotalCode = "999999";

        /// <summary>
        /// The apply permission mapping
        /// </summary>
        public const string AppPermissionRoleMapping = "PermissionRoletMapping";

        /// <summary>
        /// The application name
        /// </summary>
        public const string ApplicationName = "HRExtend";

        /// <summary>
        /// The article edit URL format
        /// </summary>
        public const string ArticleEditUrlFormat = "/Forum/ArticleEdit.aspx?TopicID={0}";

        /// <summary>
        /// The assess user list URL format
        /// </summary>
        public const string AssessUserListUrlFormat = @"/HRExtend/Assess/UserList.aspx?deptCode={0}";

        /// <summary>
        /// The bank
        /// </summary>
        public const string Bank = "_bank";

        /// <summary>
        /// The bulletin information URL format
        /// </summary>
        public const string BulletinInfoUrlFormat = @"/HRExtend/Bulletin/BulletinInfo.aspx?ResourceID={0}";

        /// <summary>
        /// The bulletin list URL
        /// </summary>
        public const string BulletinListUrl = @"/HRExtend/Bulletin/BulletinList.aspx";

        /// <summary>
        /// The collapse image
        /// </summary>
        public const string CollapseImage = @"/HRExtend/App_Themes/Standard/Images/Tree/collapse.gif";

        /// <summary>
        /// The name of the command
        /// </summary>
        public const string CommandName = "LINK";

        /// <summary>
        /// The comment list URL format
        /// </summary>
        public const string CommentListUrlFormat = "/Forum/CommentList.aspx?ParentID={0}";

        /// <summary>
        /// The condition
        /// </summary>
        public const string Condition = "condition";
        /// <summary>
        /// The dept code
        /// </summary>
        public const string DeptCode = "deptCode";

        /// <summary>
        /// 错误的消息接收方
        /// </summary>
        /// 消息接受方{0}，配置接收方{1}
        public const string ERROR_MESSAGE_RECEIVER_FORMAT = @"ERROR_MESSAGE_RECEIVER MessageReceiver[{0}],ConfigReceiver[{1}]:错误的消息接收方 消息接受方{0}，配置接收方{1}";

        /// <summary>
        /// mq消息接收异常
        /// </summary>
        public const string ERROR_MQ_RECEIVE = "ERROR MQ 接收 {0}:MQ接收异常{0} Message{1}";
        /// <summary>
        /// mq消息发送异常
        /// </summary>
        public const string ERROR_MQ_SEND = "ERROR MQ SEND {0}:MQ发送异常{0} Message{1}";

        /// <summary>
        /// 错误的消息Uri
        /// </summary>
        /// 错误的名字{0}
        public const string ERROR_MQ_URI = "ERROR MQ URI {0}:错误的MQ名字{0}";

        /// <summary>
        /// 错误的消息版本
        /// </summary>
        /// 当前版本{0}，要求版本{1}
        public const string ERROR_VERSION = "ERROR VERSION {0}:错误的版本号{0}，应为{1}";

        /// <summary>
        /// The expand image
        /// </summary>
        public const string ExpandImage = @"/HRExtend/App_Themes/Standard/Images/Tree/expand.gif";
        /// <summary>
        /// The full_ view
        /// </summary>
        public const string FULL_VIEW = "FULL_VIEW";
        /// <summary>
        /// The genera l_ view
        /// </summary>
        public const string GENERAL_VIEW = "GENERAL_VIEW";

        /// <summary>
        /// The JPG
        /// </summary>
        public const string JPG = ".JPG";
        /// <summary>
        /// The list identifier
        /// </summary>
        public const string ListID = "listID";

        /// <summary>
        /// 未知部门信息
        /// </summary>
        public const string NO_DEPT_INFO = "未能获取用户信息！请重新登录。";

        /// <summary>
        /// 未指定父级ID
        /// </summary>
        public const string NO_PARENT_ID = "未指定父级ID";

        /// <summary>
        /// The no permission
        /// </summary>
        public const string NO_PERMISSION = "您没有执行该操作的权限或权限信息已过期！请使用有权限的域账号重新登录。";

        /// <summary>
        /// 无对应映射信息
        /// </summary>
        /// 发送方{0}，接收方{1}，应用ID{2}
        public const string NO_TRANSFER_MAP_FORMAT = @"NO_TRANSFER_MAP_FORMAT Sender[{0}],Receiver[{1}],ApplicationID[{2}]:无对应映射信息 发送方{0}，接收方{1}，应用ID{2}";

        /// <summary>
        /// The no user code
        /// </summary>
        public const string NO_USER_CODE = "您没有代号信息，请联系您关的HB管理员在“机构人员”中添加7位“人员编号”。";

        /// <summary>
        /// The no photo URL
        /// </summary>
        public const string NoPhotoUrl = @"/HRExtend/App_Themes/NoPersonImage.jpg";

        /// <summary>
        /// The parent
        /// </summary>
        public const string PARENT = "PARENT";
        /// <summary>
        /// The parent identifier
        /// </summary>
        public const string ParentID = "ParentID";

        /// <summary>
        /// The path split
        /// </summary>
        public const string PathSplit = @"\";

        /// <summary>
        /// The photo_ upload
        /// </summary>
        public const string PHOTO_UPLOAD = "PHOTO_UPLOAD";
        /// <summary>
        /// The photo URL format
        /// </summary>
        public const string PhotoUrlFormat = @"/HRExtend/MainFrame/Photo.aspx?userCode={0}";

        /// <summary>
        /// The post_ cou n t_ view
        /// </summary>
        public const string POST_COUNT_VIEW = "POST_COUNT_VIEW";

        /// <summary>
        /// The post count all
        /// </summary>
        public const string PostCountAll = @"/HRExtend/PostCount/All.aspx";

        /// <summary>
        /// The post count dept details URL format
        /// </summary>
        public const string PostCountDeptDetailsUrlFormat = @"/HRExtend/PostCount/DeptDetails.aspx?deptCode={0}";

        /// <summary>
        /// The post count dept details URL with post filter format
        /// </summary>
        public const string PostCountDeptDetailsUrlWithPostFilterFormat = @"/HRExtend/PostCount/DeptDetails.aspx?deptCode={0}&postLayer={1}";

        /// <summary>
        /// The post layer
        /// </summary>
        public const string PostLayer = "postLayer";
        /// <summary>
        /// The resource identifier
        /// </summary>
        public const string ResourceID = "ResourceID";
        /// <summary>
        /// The secondary
        /// </summary>
        public const string SECONDARY = "SECONDARY";
        /// <summary>
        /// The self
        /// </summary>
        public const string Self = "_Self";

        /// <summary>
        /// The self
        /// </summary>
        public const string SELF = "SELF";

        /// <summary>
        /// The simple_ view
        /// </summary>
        public const string SIMPLE_VIEW = "SIMPLE_VIEW";

        /// <summary>
        /// The sub identifier
        /// </summary>
        public const string SubID = "subID";

        /// <summary>
        /// The system admin
        /// </summary>
        public const string SYSTEM_ADMIN = "SYSTEM_ADMIN";

        /// <summary>
        /// The top
        /// </summary>
        public const string TOP = "TOP";

        /// <summary>
        /// The topic list URL format
        /// </summary>
        public const string TopicListUrlFormat = "/Forum/TopicList.aspx?";

        /// <summary>
        /// 上传操作的结果
        /// </summary>
        /// 成功{0}，失败:{1}
        public const string UPLOAD_INFO_FORMAT = "上传操作：成功{0}；失败:{1}。";

        /// <summary>
        /// 上传图片失败
        /// </summary>
        public const string UPLOAD_PHOTO_FAILED = "上传图片失败。";

        /// <summary>
        /// The user code
        /// </summary>
        public const string UserCode = "userCode";

        /// <summary>
        /// The user information scope mapping
        /// </summary>
        public const string UserInfoScopeMapping = "UserInfoScopeMapping";
        /// <summary>
        /// The user information URL format
        /// </summary>
        public const string UserInfoUrlFormat = @"/HRExtend/MainFrame/UserInfo.aspx?userCode={0}";

        /// <summary>
        /// The user list scope
        /// </summary>
        public const string UserListScope = "UserListScope";

        /// <summary>
        /// The user list scope mapping
        /// </summary>
        public const string UserListScopeMapping = "UserListScopeMapping";

        /// <summary>
        /// The user list URL format
        /// </summary>
        public const string UserListUrlFormat = @"/HRExtend/MainFrame/UserList.aspx?deptCode={0}";
        /// <summary>
        /// The user mapping
        /// </summary>
        public const string UserMapping = "UserMapping";

        /// <summary>
        /// The user permission scope mapping
        /// </summary>
        public const string UserPermissionScopeMapping = "UserPermissionScopeMapping";

        /// <summary>
        /// The view process script key
        /// </summary>
        public const string ViewProcessScriptKey = "ViewProcess";

        /// <summary>
        /// The vote edit URL format
        /// </summary>
        public const string VoteEditUrlFormat = "/Forum/VoteEdit.aspx?ParentID={0}";

        /// <summary>
        /// The vote option edit URL format
        /// </summary>
        public const string VoteOptionEditUrlFormat = "/Forum/VoteOptionEdit.aspx?VoteID={0}";
    }
}
