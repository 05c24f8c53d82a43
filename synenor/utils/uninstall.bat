@echo off
"%WINDIR%\Microsoft.NET\Framework\v4.0.30319\InstallUtil.exe" /u "%~dp0..\JalneLio.exe"
