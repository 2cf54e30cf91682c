<%@ Page Language="C#" Inherits="umbraco.presentation.DefaultPage" %>
