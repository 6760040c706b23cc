<%@ WebService Language="C#" Class="TrackIt.Core.FileStorage.FileStorageWebService, TrackIt.Core.FileStorage" %>
