@echo off
rem The service writes its default config again when the file is missing.
net stop Jalnelio
del "%~dp0..\config\service.config"
net start Jalnelio
