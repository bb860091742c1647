<%@ WebService Language="C#" Class="Privifen.Stubs.DdsQueryService.QueryService" %>
