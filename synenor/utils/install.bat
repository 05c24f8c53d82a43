@echo off
rem Registers the service Jalnelio from JalneLio.exe, which lies beside synenor.exe.
"%WINDIR%\Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe" "%~dp0..\JalneLio.exe"
