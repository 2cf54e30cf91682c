<%@ Page Language="C#" Inherits="umbraco.presentation.DeleteDialog" %>
